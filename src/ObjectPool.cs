using System;
using System.Collections.Generic;

/// <summary>
/// Reuses objects: GetObject hands out a returned one or makes a new one with the factory; objects
/// lists those handed out, in order, until PutObject takes them back.
/// </summary>
public class ObjectPool<T>
{
	private Func<T> _factory;
	private List<T> _objects = new List<T>();
	private List<T> _freeObjects = new List<T>();

	public ObjectPool(Func<T> factory)
	{
		_factory = factory;
	}

	public List<T> objects { get { return _objects; } }

	public T GetObject()
	{
		T obj;
		if (_freeObjects.Count > 0)
		{
			obj = _freeObjects[_freeObjects.Count - 1];
			_freeObjects.RemoveAt(_freeObjects.Count - 1);
		}
		else
		{
			obj = _factory();
		}
		_objects.Add(obj);
		return obj;
	}

	public void PutObject(T obj)
	{
		if (_objects.Remove(obj))
		{
			_freeObjects.Add(obj);
		}
	}
}
