using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The game keeps singletons, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game the way the example does (SwingGameMain on a 640x960 screen through the engine
/// stand-in's frame loop) with a fresh save folder, and drives it with touches in the game's
/// points. Standard output is kept, so a test can read what the game and the stand-ins log.
/// </summary>
public class GameHarness : IDisposable
{
	public const float FrameTime = 1.0f / 60.0f;

	public readonly string dataFolder;
	private StringWriter _output = new StringWriter();
	private TextWriter _oldOutput;

	public GameHarness(string folder = null)
	{
		dataFolder = folder ?? Path.Combine(Path.GetTempPath(), "swing-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataFolder);
		_oldOutput = Console.Out;
		Console.SetOut(_output);
	}

	/// <summary>
	/// A new start of the app on the same save folder, on a screen 640 wide: the singletons are
	/// forgotten, as in a new process, and SwingGameMain is created again.
	/// </summary>
	public GameHarness Start(int screenHeight = 960)
	{
		ForgetSingletons();
		EngineHost.Reset(dataFolder);
		EngineHost.SetScreen(640, screenHeight);
		new GameObject("Main").AddComponent<SwingGameMain>();
		EngineHost.Step(FrameTime);
		return this;
	}

	public void Restart()
	{
		EngineHost.Quit();
		Start();
	}

	public void Wait(float seconds)
	{
		EngineHost.Run(seconds, 1.0f / FrameTime);
	}

	public void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			EngineHost.Step(FrameTime);
		}
	}

	public void Down(float x, float y)
	{
		EngineHost.FingerDown(new Vector2(x + 320, y + UnityEngine.Screen.height * 0.5f));
		EngineHost.Step(FrameTime);
	}

	public void Up(float x, float y)
	{
		EngineHost.FingerUp(new Vector2(x + 320, y + UnityEngine.Screen.height * 0.5f));
		EngineHost.Step(FrameTime);
	}

	public void Tap(float x, float y)
	{
		Down(x, y);
		Up(x, y);
	}

	public void Back()
	{
		EngineHost.PressBack();
		EngineHost.Step(FrameTime);
	}

	public List<FScreenReport.Entry> Screen()
	{
		return FScreenReport.Collect();
	}

	/// <summary>
	/// The front-most visible node whose element name or text is the given one.
	/// </summary>
	public FScreenReport.Entry Find(string name)
	{
		return Screen().LastOrDefault(e => e.name == name);
	}

	public bool Shows(string name)
	{
		return Find(name) != null;
	}

	/// <summary>
	/// Taps the centre of the front-most node with that element name or text, then lets the
	/// game run for the given time.
	/// </summary>
	public void TapOn(string name, float waitAfter = 0.5f)
	{
		FScreenReport.Entry entry = Find(name);
		Assert.True(entry != null, name + " is not on the screen:\n" + string.Join("\n", Screen().Select(e => e.kind + " " + e.name)));
		Tap(entry.x, entry.y);
		Wait(waitAfter);
	}

	public string Output
	{
		get { return _output.ToString(); }
	}

	public void ClearOutput()
	{
		_output.GetStringBuilder().Clear();
	}

	public void Dispose()
	{
		Console.SetOut(_oldOutput);
		Environment.SetEnvironmentVariable("SWING_PLAYER", null);
		Environment.SetEnvironmentVariable("SWING_SCORES", null);
		try
		{
			Directory.Delete(dataFolder, true);
		}
		catch (IOException)
		{
		}
	}

	/// <summary>
	/// Clears every static field that holds an instance of its own class (the singletons of the
	/// game and the stand-ins), so the next start builds them anew as a new process would.
	/// </summary>
	private static void ForgetSingletons()
	{
		foreach (Type type in typeof(SwingGameMain).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (!field.IsLiteral && !field.IsInitOnly && field.FieldType.IsClass && (field.FieldType.IsAssignableFrom(type) || type.IsAssignableFrom(field.FieldType)))
				{
					field.SetValue(null, null);
				}
			}
		}
	}
}
