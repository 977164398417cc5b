// Stands in for EasyTouch: the touch and swipe events with their Gesture. There is no touch
// screen here; the events are raised from outside (ToolkitInput.Touch / Swipe, the player's
// `touch` and `swipe`). Positions are in screen pixels, (0, 0) at the bottom left.
using UnityEngine;

public class Gesture
{
	public int fingerIndex;
	public Vector2 position;
	public Vector2 startPosition;
	// The move since the previous event of the same touch.
	public Vector2 deltaPosition;

	// The position as fractions of the screen's width and height.
	public Vector2 NormalizedPosition()
	{
		return new Vector2(position.x / Screen.width, position.y / Screen.height);
	}
}

public class EasyTouch : MonoBehaviour
{
	public delegate void TouchDownHandler(Gesture gesture);
	public delegate void TouchUpHandler(Gesture gesture);
	public delegate void SwipeStartHandler(Gesture gesture);
	public delegate void SwipeHandler(Gesture gesture);
	public delegate void SwipeEndHandler(Gesture gesture);

	public static event TouchDownHandler On_TouchDown;
	public static event TouchUpHandler On_TouchUp;
	public static event SwipeStartHandler On_SwipeStart;
	public static event SwipeHandler On_Swipe;
	public static event SwipeEndHandler On_SwipeEnd;

	internal static void RaiseTouchDown(Gesture g)
	{
		Raise(On_TouchDown, g);
	}

	internal static void RaiseTouchUp(Gesture g)
	{
		Raise(On_TouchUp, g);
	}

	internal static void RaiseSwipeStart(Gesture g)
	{
		Raise(On_SwipeStart, g);
	}

	internal static void RaiseSwipe(Gesture g)
	{
		Raise(On_Swipe, g);
	}

	internal static void RaiseSwipeEnd(Gesture g)
	{
		Raise(On_SwipeEnd, g);
	}

	// Each handler in turn; what one throws is logged, as the engine does, and the rest still run.
	static void Raise(System.Delegate handlers, Gesture g)
	{
		if (handlers == null)
			return;
		foreach (var d in handlers.GetInvocationList())
		{
			try
			{
				d.DynamicInvoke(g);
			}
			catch (System.Reflection.TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}
	}
}
