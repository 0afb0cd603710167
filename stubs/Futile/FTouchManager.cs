// Stand-in for the Futile 2D framework: FTouch, the touchable interfaces and FTouchManager. Each
// frame the engine's touches (pixels, origin bottom left) become FTouches in points with the
// origin at the screen's centre. A new touch goes to the front-most target that takes it (later
// stage first, then later in drawing order); that target then gets the touch's moves and its end
// or cancel.
using System.Collections.Generic;
using UnityEngine;

public class FTouch
{
	public int fingerId;
	public Vector2 position;
	public TouchPhase phase;
}

public interface FCapturedTouchableInterface
{
	int touchPriority { get; }
}

public interface FSingleTouchableInterface : FCapturedTouchableInterface
{
	bool HandleSingleTouchBegan(FTouch touch);
	void HandleSingleTouchMoved(FTouch touch);
	void HandleSingleTouchEnded(FTouch touch);
	void HandleSingleTouchCanceled(FTouch touch);
}

public class FTouchManager
{
	private List<FSingleTouchableInterface> _singleTouchables = new List<FSingleTouchableInterface>();
	private Dictionary<int, FSingleTouchableInterface> _touchOwners = new Dictionary<int, FSingleTouchableInterface>();

	public void AddSingleTouchTarget(FSingleTouchableInterface touchable)
	{
		if (touchable != null && !_singleTouchables.Contains(touchable))
		{
			_singleTouchables.Add(touchable);
		}
	}

	/// <summary>
	/// A removed target also loses the touches it holds.
	/// </summary>
	public void RemoveSingleTouchTarget(FSingleTouchableInterface touchable)
	{
		_singleTouchables.Remove(touchable);

		List<int> fingers = new List<int>();

		foreach (KeyValuePair<int, FSingleTouchableInterface> owner in _touchOwners)
		{
			if (owner.Value == touchable)
			{
				fingers.Add(owner.Key);
			}
		}

		for (int i = 0; i < fingers.Count; i++)
		{
			_touchOwners.Remove(fingers[i]);
		}
	}

	public void Update()
	{
		int touchCount = Input.touchCount;

		for (int i = 0; i < touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);

			FTouch fTouch = new FTouch();
			fTouch.fingerId = touch.fingerId;
			fTouch.phase = touch.phase;
			fTouch.position = new Vector2(touch.position.x * Futile.resourceScaleInverse - Futile.screen.halfWidth, touch.position.y * Futile.resourceScaleInverse - Futile.screen.halfHeight);

			HandleTouch(fTouch);
		}
	}

	private void HandleTouch(FTouch touch)
	{
		FSingleTouchableInterface owner;
		_touchOwners.TryGetValue(touch.fingerId, out owner);

		switch (touch.phase)
		{
			case TouchPhase.Began:
				if (owner != null)
				{
					// The same finger can't begin twice; the old touch is over.
					_touchOwners.Remove(touch.fingerId);
					owner.HandleSingleTouchCanceled(touch);
				}

				List<FSingleTouchableInterface> targets = GetTargetsFrontToBack();

				for (int i = 0; i < targets.Count; i++)
				{
					// A target taken out by an earlier one's handler is skipped.
					if (_singleTouchables.Contains(targets[i]) && targets[i].HandleSingleTouchBegan(touch))
					{
						_touchOwners[touch.fingerId] = targets[i];
						break;
					}
				}
				break;

			case TouchPhase.Moved:
				if (owner != null)
				{
					owner.HandleSingleTouchMoved(touch);
				}
				break;

			case TouchPhase.Ended:
				if (owner != null)
				{
					_touchOwners.Remove(touch.fingerId);
					owner.HandleSingleTouchEnded(touch);
				}
				break;

			case TouchPhase.Canceled:
				if (owner != null)
				{
					_touchOwners.Remove(touch.fingerId);
					owner.HandleSingleTouchCanceled(touch);
				}
				break;
		}
	}

	/// <summary>
	/// The targets that can take a touch, front-most first. Nodes are ranked by drawing order over
	/// the stages (a later stage above an earlier one; in a tree, later children above earlier ones
	/// and children above their container); hidden nodes take no touches.
	/// </summary>
	private List<FSingleTouchableInterface> GetTargetsFrontToBack()
	{
		int drawIndex = 0;
		List<FStage> stages = Futile.stages;

		for (int i = 0; i < stages.Count; i++)
		{
			AssignDrawOrder(stages[i], ref drawIndex);
		}

		List<FSingleTouchableInterface> targets = new List<FSingleTouchableInterface>();
		List<int> priorities = new List<int>();

		// Walking the registrations backwards puts, among equals, the latest one first.
		for (int i = _singleTouchables.Count - 1; i >= 0; i--)
		{
			FSingleTouchableInterface touchable = _singleTouchables[i];
			FNode node = touchable as FNode;

			if (node != null && (!node.isOnStage || !node.IsAncestryVisible()))
			{
				continue;
			}

			int priority = touchable.touchPriority;
			int index = 0;

			while (index < priorities.Count && priorities[index] >= priority)
			{
				index++;
			}

			targets.Insert(index, touchable);
			priorities.Insert(index, priority);
		}

		return targets;
	}

	private static void AssignDrawOrder(FNode node, ref int drawIndex)
	{
		node._touchPriority = drawIndex;
		drawIndex++;

		FContainer container = node as FContainer;

		if (container != null)
		{
			for (int i = 0; i < container.GetChildCount(); i++)
			{
				AssignDrawOrder(container.GetChildAt(i), ref drawIndex);
			}
		}
	}
}
