// Stand-in for the GoKit tween library: Go.to(target, duration, TweenConfig) moves named float
// properties of the target (found by reflection) from their values when the tween's delay
// has passed to the end values, along an ease, and lands exactly on the end values. Go is a
// MonoBehaviour on its own GameObject, made on first use; the engine updates it each frame.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace GoKit
{
	// The scripts name the namespace; the tween types themselves are global, as the callers use
	// them.
	internal static class GoKitNamespace
	{
	}
}

public enum EaseType
{
	Linear,
	SineOut,
	QuadIn,
	QuadOut,
	BackIn,
	BackOut,
	BackInOut
}

public class Go : MonoBehaviour
{
	private static Go _instance;

	private List<GoTween> _tweens = new List<GoTween>();

	private static Go instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameObject("Go").AddComponent<Go>();

				EngineHost.Resetting -= HandleResetting;
				EngineHost.Resetting += HandleResetting;
			}

			return _instance;
		}
	}

	private static void HandleResetting()
	{
		_instance = null;
		EngineHost.Resetting -= HandleResetting;
	}

	public static GoTween to(object target, float duration, TweenConfig config)
	{
		GoTween tween = new GoTween(target, duration, config);
		instance._tweens.Add(tween);
		return tween;
	}

	private void Update()
	{
		if (_tweens.Count == 0)
		{
			return;
		}

		float deltaTime = Time.deltaTime;
		List<GoTween> tweens = new List<GoTween>(_tweens);

		for (int i = 0; i < tweens.Count; i++)
		{
			if (tweens[i].Update(deltaTime))
			{
				_tweens.Remove(tweens[i]);
			}
		}
	}
}

public class TweenConfig
{
	internal class FloatProperty
	{
		public string propertyName;
		public float endValue;
	}

	internal List<FloatProperty> properties = new List<FloatProperty>();
	internal float delay;
	internal EaseType easeType = EaseType.Linear;
	internal Action<GoTween> onCompleteHandler;

	public TweenConfig setDelay(float seconds)
	{
		delay = seconds;
		return this;
	}

	/// <summary>
	/// No caller tweens relative to the start value: isRelative is not read.
	/// </summary>
	public TweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
	{
		FloatProperty property = new FloatProperty();
		property.propertyName = propertyName;
		property.endValue = endValue;
		properties.Add(property);
		return this;
	}

	public TweenConfig setEaseType(EaseType newEaseType)
	{
		easeType = newEaseType;
		return this;
	}

	/// <summary>
	/// Handlers run in the order they were given, once the end values are set.
	/// </summary>
	public TweenConfig onComplete(Action<GoTween> onComplete)
	{
		onCompleteHandler += onComplete;
		return this;
	}
}

public class GoTween
{
	private class PropertyTween
	{
		public Func<float> getter;
		public Action<float> setter;
		public float startValue;
		public float endValue;
	}

	private object _target;
	private float _duration;
	private TweenConfig _config;
	private List<PropertyTween> _propertyTweens = new List<PropertyTween>();
	private float _elapsed;
	private bool _isStarted;
	private bool _isComplete;

	public GoTween(object target, float duration, TweenConfig config)
	{
		_target = target;
		_duration = duration;
		_config = config;

		for (int i = 0; i < config.properties.Count; i++)
		{
			TweenConfig.FloatProperty property = config.properties[i];
			PropertyTween propertyTween = new PropertyTween();
			BindProperty(target, property.propertyName, propertyTween);
			propertyTween.endValue = property.endValue;
			_propertyTweens.Add(propertyTween);
		}
	}

	/// <summary>
	/// The most derived public float property (readable and writable) of that name, so a
	/// subclass's 'new' member wins over the one it hides.
	/// </summary>
	private static void BindProperty(object target, string propertyName, PropertyTween propertyTween)
	{
		BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;

		for (Type type = target.GetType(); type != null; type = type.BaseType)
		{
			PropertyInfo propertyInfo = type.GetProperty(propertyName, flags);

			if (propertyInfo != null && propertyInfo.PropertyType == typeof(float) && propertyInfo.CanRead && propertyInfo.CanWrite && propertyInfo.GetIndexParameters().Length == 0)
			{
				propertyTween.getter = () => (float)propertyInfo.GetValue(target, null);
				propertyTween.setter = (float value) => propertyInfo.SetValue(target, value, null);
				return;
			}
		}

		throw new ArgumentException("GoTween: " + target.GetType().Name + " has no public float property named '" + propertyName + "'");
	}

	public object target
	{
		get { return _target; }
	}

	/// <summary>
	/// Advances the tween; returns true once it is complete.
	/// </summary>
	internal bool Update(float deltaTime)
	{
		if (_isComplete)
		{
			return true;
		}

		_elapsed += deltaTime;

		if (_elapsed < _config.delay)
		{
			return false;
		}

		if (!_isStarted)
		{
			_isStarted = true;

			for (int i = 0; i < _propertyTweens.Count; i++)
			{
				_propertyTweens[i].startValue = _propertyTweens[i].getter();
			}
		}

		float runTime = _elapsed - _config.delay;

		if (_duration <= 0 || runTime >= _duration)
		{
			for (int i = 0; i < _propertyTweens.Count; i++)
			{
				_propertyTweens[i].setter(_propertyTweens[i].endValue);
			}

			_isComplete = true;

			if (_config.onCompleteHandler != null)
			{
				_config.onCompleteHandler(this);
			}

			return true;
		}

		float eased = GoEasing.Ease(_config.easeType, runTime / _duration);

		for (int i = 0; i < _propertyTweens.Count; i++)
		{
			PropertyTween propertyTween = _propertyTweens[i];
			propertyTween.setter(propertyTween.startValue + (propertyTween.endValue - propertyTween.startValue) * eased);
		}

		return false;
	}
}

/// <summary>
/// The eases as functions of the time fraction t (0..1) giving the value fraction (0 at 0, 1 at 1).
/// </summary>
public static class GoEasing
{
	private const float BACK = 1.70158f;

	public static float Ease(EaseType easeType, float t)
	{
		switch (easeType)
		{
			case EaseType.SineOut: return (float)Math.Sin(t * Math.PI / 2);
			case EaseType.QuadIn: return t * t;
			case EaseType.QuadOut: return 1 - (1 - t) * (1 - t);
			case EaseType.BackIn: return (BACK + 1) * t * t * t - BACK * t * t;
			case EaseType.BackOut: return 1 + (BACK + 1) * (t - 1) * (t - 1) * (t - 1) + BACK * (t - 1) * (t - 1);
			case EaseType.BackInOut:
			{
				float s = BACK * 1.525f;
				return t < 0.5f
					? (2 * t) * (2 * t) * ((s + 1) * 2 * t - s) / 2
					: ((2 * t - 2) * (2 * t - 2) * ((s + 1) * (t * 2 - 2) + s) + 2) / 2;
			}
			default: return t;
		}
	}
}
