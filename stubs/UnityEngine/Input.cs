// Stand-in for the Unity engine's UnityEngine.Input with Touch, TouchPhase and KeyCode: the touches and
// the back key that EngineHost feeds in (FingerDown/FingerMove/FingerUp, PressBack).
namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public enum KeyCode
	{
		Escape = 27
	}

	public struct Touch
	{
		public int fingerId { get; set; }

		/// <summary>Pixels, origin at the bottom-left of the screen.</summary>
		public Vector2 position { get; set; }

		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		internal static Touch[] _touches = new Touch[0];
		internal static bool _escapeUp;

		public static int touchCount
		{
			get { return _touches.Length; }
		}

		public static Touch GetTouch(int index)
		{
			return _touches[index];
		}

		/// <summary>True during the frame after EngineHost.PressBack, for KeyCode.Escape (Android's back key).</summary>
		public static bool GetKeyUp(KeyCode key)
		{
			return key == KeyCode.Escape && _escapeUp;
		}
	}
}
