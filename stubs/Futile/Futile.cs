// Stand-in for the Futile 2D framework: the Futile behaviour (stages, screen, atlas and touch
// managers, the frame's update signal and delayed callbacks) and FScreen. Points are pixels
// (resource scale 1); nothing is drawn, but sprites on stage get their render layers filled.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Futile : MonoBehaviour
{
	public static Futile instance;

	public static FScreen screen;
	public static FStage stage;
	public static FAtlasManager atlasManager;
	public static FTouchManager touchManager;

	public static float resourceScale = 1.0f;
	public static float resourceScaleInverse = 1.0f;

	private static List<FStage> _stages = new List<FStage>();
	private static List<FNode> _updateNodes = new List<FNode>();

	private List<DelayedCallback> _delayedCallbacks = new List<DelayedCallback>();

	public event Action SignalUpdate;

	private class DelayedCallback
	{
		public Action func;
		public float timeRemaining;
	}

	private void Awake()
	{
		instance = this;

		EngineHost.Resetting -= HandleResetting;
		EngineHost.Resetting += HandleResetting;
	}

	/// <summary>
	/// Starts the framework on a screen of the given pixels, dropping whatever an earlier start
	/// left behind.
	/// </summary>
	public void Init(int pixelWidth, int pixelHeight)
	{
		instance = this;

		ClearState();

		resourceScale = 1.0f;
		resourceScaleInverse = 1.0f;

		screen = new FScreen(pixelWidth, pixelHeight);
		atlasManager = new FAtlasManager();
		touchManager = new FTouchManager();

		stage = new FStage("Futile.stage");
		_stages.Add(stage);
	}

	private static void ClearState()
	{
		_stages.Clear();
		_updateNodes.Clear();
		stage = null;
		touchManager = null;
		atlasManager = null;
	}

	private static void HandleResetting()
	{
		ClearState();
		screen = null;
		instance = null;
		EngineHost.Resetting -= HandleResetting;
	}

	/// <summary>
	/// Later stages draw above the earlier ones and get touches first.
	/// </summary>
	public static void AddStage(FStage stageToAdd)
	{
		if (!_stages.Contains(stageToAdd))
		{
			_stages.Add(stageToAdd);
		}
	}

	/// <summary>
	/// Futile.stage first, then the added stages in the order they were added.
	/// </summary>
	internal static List<FStage> stages
	{
		get { return _stages; }
	}

	internal static void AddUpdateNode(FNode node)
	{
		if (!_updateNodes.Contains(node))
		{
			_updateNodes.Add(node);
		}
	}

	internal static void RemoveUpdateNode(FNode node)
	{
		_updateNodes.Remove(node);
	}

	public void StartDelayedCallback(Action func, float delay)
	{
		DelayedCallback callback = new DelayedCallback();
		callback.func = func;
		callback.timeRemaining = delay;
		_delayedCallbacks.Add(callback);
	}

	private void Update()
	{
		if (touchManager != null)
		{
			touchManager.Update();
		}

		UpdateDelayedCallbacks(Time.deltaTime);

		if (SignalUpdate != null)
		{
			SignalUpdate();
		}

		List<FNode> updateNodes = new List<FNode>(_updateNodes);
		for (int i = 0; i < updateNodes.Count; i++)
		{
			updateNodes[i].CallUpdate();
		}

		List<FStage> stagesToDraw = new List<FStage>(_stages);
		for (int i = 0; i < stagesToDraw.Count; i++)
		{
			stagesToDraw[i].Redraw(null, 1.0f);
		}
	}

	private void UpdateDelayedCallbacks(float deltaTime)
	{
		if (_delayedCallbacks.Count == 0)
		{
			return;
		}

		List<DelayedCallback> due = new List<DelayedCallback>();

		for (int i = _delayedCallbacks.Count - 1; i >= 0; i--)
		{
			DelayedCallback callback = _delayedCallbacks[i];
			callback.timeRemaining -= deltaTime;

			if (callback.timeRemaining <= 0.0f)
			{
				_delayedCallbacks.RemoveAt(i);
				due.Insert(0, callback);
			}
		}

		for (int i = 0; i < due.Count; i++)
		{
			due[i].func();
		}
	}
}

public class FScreen
{
	private float _width;
	private float _height;

	public FScreen(int pixelWidth, int pixelHeight)
	{
		_width = pixelWidth * Futile.resourceScaleInverse;
		_height = pixelHeight * Futile.resourceScaleInverse;
	}

	public float width
	{
		get { return _width; }
	}

	public float height
	{
		get { return _height; }
	}

	public float halfWidth
	{
		get { return _width * 0.5f; }
	}

	public float halfHeight
	{
		get { return _height * 0.5f; }
	}
}
