using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Does the engine's part on a machine with no Unity: starts SwingGameMain on a 640x960 portrait
/// screen, runs the frame loop at 60 frames a second and reads one command a line from standard
/// input (wait S, down/move/up/tap X Y, back, pause, resume, screen, quit).
/// Options: --data FOLDER (saved data; the working folder by default), --player ALIAS (a signed-in
/// player for the score service), --scores FILE (other players' scores).
/// </summary>
public static class Program
{
	private const int ScreenWidth = 640;
	private const int ScreenHeight = 960;
	private const float FrameTime = 1.0f / 60.0f;

	public static void Main(string[] args)
	{
		string dataFolder = Directory.GetCurrentDirectory();

		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
				case "--data": dataFolder = Path.GetFullPath(args[i + 1]); break;
				case "--player": Environment.SetEnvironmentVariable("SWING_PLAYER", args[i + 1]); break;
				case "--scores": Environment.SetEnvironmentVariable("SWING_SCORES", Path.GetFullPath(args[i + 1])); break;
				default: Console.Error.WriteLine("unknown option " + args[i]); return;
			}
		}

		Directory.CreateDirectory(dataFolder);
		EngineHost.Reset(dataFolder);
		EngineHost.SetScreen(ScreenWidth, ScreenHeight);
		new GameObject("Main").AddComponent<SwingGameMain>();
		EngineHost.Step(FrameTime);

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (!Execute(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries)))
			{
				break;
			}
		}

		EngineHost.Quit();
	}

	private static bool Execute(string[] words)
	{
		if (words.Length == 0)
		{
			return true;
		}

		switch (words[0])
		{
			case "wait":
				EngineHost.Run(Number(words, 1), 1.0f / FrameTime);
				break;
			case "down":
				EngineHost.FingerDown(ToPixels(words));
				EngineHost.Step(FrameTime);
				break;
			case "move":
				EngineHost.FingerMove(ToPixels(words));
				EngineHost.Step(FrameTime);
				break;
			case "up":
				EngineHost.FingerUp(ToPixels(words));
				EngineHost.Step(FrameTime);
				break;
			case "tap":
				EngineHost.FingerDown(ToPixels(words));
				EngineHost.Step(FrameTime);
				EngineHost.FingerUp(ToPixels(words));
				EngineHost.Step(FrameTime);
				break;
			case "back":
				EngineHost.PressBack();
				EngineHost.Step(FrameTime);
				break;
			case "pause":
				EngineHost.Pause(true);
				break;
			case "resume":
				EngineHost.Pause(false);
				break;
			case "screen":
				FScreenReport.Print(Console.Out);
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("unknown command: " + string.Join(" ", words));
				break;
		}

		return true;
	}

	/// <summary>
	/// The game's points (origin at the screen's centre, y up) to the engine's pixels (origin at
	/// the bottom left); points and pixels are the same size here.
	/// </summary>
	private static Vector2 ToPixels(string[] words)
	{
		return new Vector2(Number(words, 1) + ScreenWidth * 0.5f, Number(words, 2) + ScreenHeight * 0.5f);
	}

	private static float Number(string[] words, int index)
	{
		return index < words.Length ? float.Parse(words[index], CultureInfo.InvariantCulture) : 0.0f;
	}
}
