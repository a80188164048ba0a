// Stand-in for the EasyTouch input plugin: the touch-start event and its gesture.
using UnityEngine;

public class Gesture
{
    public Vector2 startPosition;
}

public static class EasyTouch
{
    public delegate void TouchStartHandler(Gesture gesture);

    public static event TouchStartHandler On_TouchStart;

    /// <summary>Host side: a touch started; calls every subscriber.</summary>
    public static void RaiseTouchStart(Gesture gesture)
    {
        TouchStartHandler handlers = On_TouchStart;
        if (handlers != null) handlers(gesture);
    }

    /// <summary>Removes every subscriber.</summary>
    public static void Reset()
    {
        On_TouchStart = null;
    }
}
