/// <summary>
/// Declares a play callback with no arguments, plus an enum whose loop mode is either None or Loop.
/// </summary>
public delegate void AppPlayCallback();
public enum AppPlayLoopType
{
    None,
    Loop
}
