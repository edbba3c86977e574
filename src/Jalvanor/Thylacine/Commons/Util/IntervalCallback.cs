/*
 * Delegate type that receives elapsed seconds as a float and returns a boolean.
 */
namespace Jalvanor.Thylacine.Commons.Util
{
    public delegate bool Condition(float elapsedSeconds);
}
