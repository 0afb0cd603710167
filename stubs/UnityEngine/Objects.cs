// Stand-in for the Unity engine's object model: UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour and Coroutine. Behaviours run in EngineHost's frame loop; their lifecycle methods
// (Awake, Start, Update, OnApplicationPause, OnApplicationQuit) are found by name, at any
// visibility, as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public class Object
	{
		private string _name = string.Empty;
		internal bool _destroyed;

		public virtual string name
		{
			get { return _name; }
			set { _name = value; }
		}

		// As in the engine, a destroyed object (here: one forgotten by EngineHost.Reset) compares equal
		// to null.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a._destroyed;
			bool bNull = b is null || b._destroyed;
			if(aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object obj)
		{
			return !(obj is null) && !obj._destroyed;
		}

		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}
	}

	public sealed class GameObject : Object
	{
		private List<Component> _components = new List<Component>();

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			EngineHost.AddGameObject(this);
		}

		/// <summary>Creates the component; a behaviour gets Awake at once, Start before its first Update.</summary>
		public T AddComponent<T>() where T : Component
		{
			T component;
			try
			{
				component = (T)Activator.CreateInstance(typeof(T), true);
			}
			catch(TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
			component._gameObject = this;
			_components.Add(component);
			Behaviour behaviour = component as Behaviour;
			if(!(behaviour is null))
			{
				EngineHost.AddBehaviour(behaviour);
			}
			return component;
		}

		/// <summary>Marks the object and its components destroyed with no callbacks (EngineHost.Reset).</summary>
		internal void Forget()
		{
			foreach(Component component in _components)
			{
				component._destroyed = true;
			}
			_components.Clear();
			_destroyed = true;
		}
	}

	public class Component : Object
	{
		internal GameObject _gameObject;

		public GameObject gameObject
		{
			get { return _gameObject; }
		}

		public override string name
		{
			get { return _gameObject is null ? base.name : _gameObject.name; }
			set
			{
				if(_gameObject is null)
				{
					base.name = value;
				}
				else
				{
					_gameObject.name = value;
				}
			}
		}
	}

	public class Behaviour : Component
	{
		// Set by EngineHost when the behaviour is added.
		internal bool _started;
		internal Action _awake;
		internal Action _start;
		internal Action _update;
		internal Action<bool> _onApplicationPause;
		internal Action _onApplicationQuit;
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>No coroutine of the game runs here: the routine is not started.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return null;
		}
	}

	public sealed class Coroutine
	{
	}
}
