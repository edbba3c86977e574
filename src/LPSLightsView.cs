using UnityEngine;

/// <summary>
/// A room's light on the map, shown while Active.
/// </summary>
public class LPSLightsView : MonoBehaviour {
    public ROOM _roomType;

    public bool Active {
        get { return renderer.enabled; }
        set { renderer.enabled = value; }
    }
}
