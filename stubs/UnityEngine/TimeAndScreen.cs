// Stand-in for the Unity engine's UnityEngine.Time and UnityEngine.Screen: values that EngineHost sets.
namespace UnityEngine
{
	public static class Time
	{
		/// <summary>Seconds of the current frame.</summary>
		public static float deltaTime { get; internal set; }

		/// <summary>Seconds since EngineHost.Reset, up to and including the current frame.</summary>
		public static float time { get; internal set; }

		public static int frameCount { get; internal set; }
	}

	public static class Screen
	{
		/// <summary>Pixels; set by EngineHost.SetScreen.</summary>
		public static int width { get; internal set; }

		public static int height { get; internal set; }
	}
}
