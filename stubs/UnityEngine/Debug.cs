// Stand-in for the Unity engine's UnityEngine.Debug: the log goes straight to standard output.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message == null ? "Null" : message.ToString());
		}
	}
}
