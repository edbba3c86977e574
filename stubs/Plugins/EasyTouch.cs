// Stand-in for the EasyTouch plug-in: its static gesture events, raised each frame from the
// engine stand-in's touches (touch start and up, swipe start, swipe and end, simple tap).
// See README.md.
using System;
using UnityEngine;

public class Gesture
{
    public Vector2 position;
    public Vector2 deltaPosition;
    public float deltaTime;
}

public class EasyTouch : MonoBehaviour
{
    public delegate void TouchHandler(Gesture gesture);

    static event TouchHandler _touchStart, _touchUp, _swipeStart, _swipe, _swipeEnd, _simpleTap;
    static EasyTouch _driver;

    /// <summary>How far a touch moves, in pixels, before it counts as a swipe.</summary>
    public static float SwipeThreshold = 10f;

    public static event TouchHandler On_TouchStart { add { Ensure(); _touchStart += value; } remove { _touchStart -= value; } }
    public static event TouchHandler On_TouchUp { add { Ensure(); _touchUp += value; } remove { _touchUp -= value; } }
    public static event TouchHandler On_SwipeStart { add { Ensure(); _swipeStart += value; } remove { _swipeStart -= value; } }
    public static event TouchHandler On_Swipe { add { Ensure(); _swipe += value; } remove { _swipe -= value; } }
    public static event TouchHandler On_SwipeEnd { add { Ensure(); _swipeEnd += value; } remove { _swipeEnd -= value; } }
    public static event TouchHandler On_SimpleTap { add { Ensure(); _simpleTap += value; } remove { _simpleTap -= value; } }

    Vector2 _start;
    bool _swiping;

    static void Ensure()
    {
        if (_driver != null) return;
        GameObject go = new GameObject("EasyTouch");
        DontDestroyOnLoad(go);
        _driver = go.AddComponent<EasyTouch>();
    }

    void Update()
    {
        if (Input.touchCount == 0) return;
        // Only the first touch is read; the real plug-in also reports two-finger gestures such as
        // pinch and twist.
        Touch touch = Input.GetTouch(0);
        Gesture g = new Gesture
        {
            position = touch.position,
            deltaPosition = touch.deltaPosition,
            deltaTime = touch.deltaTime > 0 ? touch.deltaTime : Time.deltaTime,
        };
        switch (touch.phase)
        {
            case TouchPhase.Began:
                _start = touch.position;
                _swiping = false;
                Raise(_touchStart, g);
                break;
            case TouchPhase.Moved:
            case TouchPhase.Stationary:
                if (!_swiping && (touch.position - _start).magnitude >= SwipeThreshold)
                {
                    _swiping = true;
                    Raise(_swipeStart, g);
                }
                if (_swiping) Raise(_swipe, g);
                break;
            default:
                // Any non-swipe release counts as a simple tap however long the press, whereas the
                // real plug-in reports long presses as long taps.
                if (_swiping) Raise(_swipeEnd, g);
                else Raise(_simpleTap, g);
                Raise(_touchUp, g);
                _swiping = false;
                break;
        }
    }

    static void Raise(TouchHandler handler, Gesture g)
    {
        if (handler != null) handler(g);
    }
}
