// Stand-in for the Unity engine's player loop: the host program's side (the example and the tests) that
// plays the engine's part. It keeps the objects and behaviours, runs the frames, feeds the touches and the
// back key into Input, and sends the pause and quit messages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		private enum FingerAction
		{
			Down,
			Move,
			Up
		}

		private struct FingerEvent
		{
			public FingerAction action;
			public Vector2 position;
		}

		private class Lifecycle
		{
			public MethodInfo awake;
			public MethodInfo start;
			public MethodInfo update;
			public MethodInfo onApplicationPause;
			public MethodInfo onApplicationQuit;
		}

		private static List<GameObject> _gameObjects = new List<GameObject>();
		private static List<Behaviour> _behaviours = new List<Behaviour>();
		private static Dictionary<Type, Lifecycle> _lifecycles = new Dictionary<Type, Lifecycle>();

		private static Queue<FingerEvent> _fingerEvents = new Queue<FingerEvent>();
		private static bool _touchActive;
		private static Touch _touch;
		private static bool _backPressed;

		/// <summary>
		/// Raised at the end of Reset, after the engine's own state is cleared, so that other stand-ins
		/// (tweens, the games service, the plug-ins) drop theirs.
		/// </summary>
		public static event Action Resetting;

		/// <summary>
		/// Forgets every object, behaviour, input and the time (no callbacks are made; old
		/// objects compare equal to null from now on), makes dataFolder the save folder
		/// (Application.persistentDataPath) and has PlayerPrefs read it again. The screen size is kept.
		/// </summary>
		public static void Reset(string dataFolder)
		{
			foreach(GameObject gameObject in _gameObjects)
			{
				gameObject.Forget();
			}
			foreach(Behaviour behaviour in _behaviours)
			{
				behaviour._destroyed = true;
			}
			_gameObjects.Clear();
			_behaviours.Clear();

			_fingerEvents.Clear();
			_touchActive = false;
			_backPressed = false;
			Input._touches = new Touch[0];
			Input._escapeUp = false;

			Time.deltaTime = 0f;
			Time.time = 0f;
			Time.frameCount = 0;

			string folder = Path.GetFullPath(dataFolder);
			Directory.CreateDirectory(folder);
			Application.persistentDataPath = folder;
			PlayerPrefs.Forget();

			if(Resetting != null)
			{
				Resetting();
			}
		}

		/// <summary>Sets Screen.width and Screen.height in pixels.</summary>
		public static void SetScreen(int width, int height)
		{
			Screen.width = width;
			Screen.height = height;
		}

		/// <summary>
		/// One frame: time advances by deltaTime; the next queued touch change and the back key show in
		/// Input; each live behaviour in the order added (also those added during the frame) gets Start
		/// the first time, then Update. Exceptions from the game's code propagate.
		/// </summary>
		public static void Step(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Time.frameCount++;
			AdvanceInput();

			for(int i = 0; i < _behaviours.Count; i++)
			{
				Behaviour behaviour = _behaviours[i];
				if(behaviour._destroyed)
				{
					continue;
				}
				if(!behaviour._started)
				{
					behaviour._started = true;
					if(behaviour._start != null)
					{
						behaviour._start();
					}
				}
				if(behaviour._update != null)
				{
					behaviour._update();
				}
			}
			_behaviours.RemoveAll(b => b._destroyed);
		}

		/// <summary>Runs round(seconds * fps) frames of 1 / fps seconds each.</summary>
		public static void Run(float seconds, float fps = 60f)
		{
			int frames = (int)Math.Round(seconds * fps);
			for(int i = 0; i < frames; i++)
			{
				Step(1f / fps);
			}
		}

		/// <summary>
		/// A finger touches the screen at pixelPosition (pixels, origin bottom-left). Finger changes queue
		/// up and each shows on a frame of its own: Began, then Moved (or Stationary while nothing
		/// changes), Ended for one frame after FingerUp, then no touch. One finger (fingerId 0).
		/// </summary>
		public static void FingerDown(Vector2 pixelPosition)
		{
			QueueFinger(FingerAction.Down, pixelPosition);
		}

		public static void FingerMove(Vector2 pixelPosition)
		{
			QueueFinger(FingerAction.Move, pixelPosition);
		}

		public static void FingerUp(Vector2 pixelPosition)
		{
			QueueFinger(FingerAction.Up, pixelPosition);
		}

		/// <summary>Android's back key: Input.GetKeyUp(KeyCode.Escape) is true during the next frame only.</summary>
		public static void PressBack()
		{
			_backPressed = true;
		}

		/// <summary>The app leaves (true) or comes back to (false) the foreground: OnApplicationPause on every live behaviour.</summary>
		public static void Pause(bool paused)
		{
			foreach(Behaviour behaviour in new List<Behaviour>(_behaviours))
			{
				if(!behaviour._destroyed && behaviour._onApplicationPause != null)
				{
					behaviour._onApplicationPause(paused);
				}
			}
		}

		/// <summary>The app is closed: OnApplicationQuit on every live behaviour.</summary>
		public static void Quit()
		{
			foreach(Behaviour behaviour in new List<Behaviour>(_behaviours))
			{
				if(!behaviour._destroyed && behaviour._onApplicationQuit != null)
				{
					behaviour._onApplicationQuit();
				}
			}
		}

		internal static void AddGameObject(GameObject gameObject)
		{
			_gameObjects.Add(gameObject);
		}

		internal static void AddBehaviour(Behaviour behaviour)
		{
			Lifecycle lifecycle = GetLifecycle(behaviour.GetType());
			behaviour._awake = CreateAction(behaviour, lifecycle.awake);
			behaviour._update = CreateAction(behaviour, lifecycle.update);
			behaviour._start = CreateAction(behaviour, lifecycle.start);
			behaviour._onApplicationQuit = CreateAction(behaviour, lifecycle.onApplicationQuit);
			if(lifecycle.onApplicationPause != null)
			{
				behaviour._onApplicationPause = (Action<bool>)Delegate.CreateDelegate(typeof(Action<bool>), behaviour, lifecycle.onApplicationPause);
			}

			_behaviours.Add(behaviour);
			if(behaviour._awake != null)
			{
				behaviour._awake();
			}
		}

		private static void QueueFinger(FingerAction action, Vector2 position)
		{
			FingerEvent fingerEvent = new FingerEvent();
			fingerEvent.action = action;
			fingerEvent.position = position;
			_fingerEvents.Enqueue(fingerEvent);
		}

		private static void AdvanceInput()
		{
			if(_touchActive && (_touch.phase == TouchPhase.Ended || _touch.phase == TouchPhase.Canceled))
			{
				_touchActive = false;
			}

			bool changed = false;
			while(!changed && _fingerEvents.Count > 0)
			{
				FingerEvent fingerEvent = _fingerEvents.Dequeue();
				if(fingerEvent.action == FingerAction.Down)
				{
					_touch = new Touch();
					_touch.fingerId = 0;
					_touch.position = fingerEvent.position;
					_touch.phase = TouchPhase.Began;
					_touchActive = true;
					changed = true;
				}
				else if(_touchActive)
				{
					// Moves queued one after another show as one move to the last position.
					while(fingerEvent.action == FingerAction.Move && _fingerEvents.Count > 0 && _fingerEvents.Peek().action == FingerAction.Move)
					{
						fingerEvent = _fingerEvents.Dequeue();
					}
					_touch.position = fingerEvent.position;
					_touch.phase = fingerEvent.action == FingerAction.Move ? TouchPhase.Moved : TouchPhase.Ended;
					changed = true;
				}
			}

			if(_touchActive && !changed)
			{
				_touch.phase = TouchPhase.Stationary;
			}
			Input._touches = _touchActive ? new Touch[] { _touch } : new Touch[0];

			Input._escapeUp = _backPressed;
			_backPressed = false;
		}

		private static Lifecycle GetLifecycle(Type type)
		{
			Lifecycle lifecycle;
			if(!_lifecycles.TryGetValue(type, out lifecycle))
			{
				lifecycle = new Lifecycle();
				lifecycle.awake = FindMethod(type, "Awake", Type.EmptyTypes);
				lifecycle.start = FindMethod(type, "Start", Type.EmptyTypes);
				lifecycle.update = FindMethod(type, "Update", Type.EmptyTypes);
				lifecycle.onApplicationPause = FindMethod(type, "OnApplicationPause", new Type[] { typeof(bool) });
				lifecycle.onApplicationQuit = FindMethod(type, "OnApplicationQuit", Type.EmptyTypes);
				_lifecycles[type] = lifecycle;
			}
			return lifecycle;
		}

		// The most derived declaration at any visibility, returning void.
		private static MethodInfo FindMethod(Type type, string name, Type[] parameters)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for(Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
			{
				MethodInfo method = t.GetMethod(name, flags, null, parameters, null);
				if(method != null && !method.IsAbstract && !method.ContainsGenericParameters && method.ReturnType == typeof(void))
				{
					return method;
				}
			}
			return null;
		}

		private static Action CreateAction(Behaviour behaviour, MethodInfo method)
		{
			return method == null ? null : (Action)Delegate.CreateDelegate(typeof(Action), behaviour, method);
		}
	}
}
