// Stand-in for the Futile 2D framework: FContainer (a node with children drawn in list order,
// later ones in front) and FStage (the root of a tree; Futile draws its stages in order).
using System.Collections.Generic;
using UnityEngine;

public class FContainer : FNode
{
	protected List<FNode> _childNodes = new List<FNode>();

	public FContainer() : base()
	{
	}

	/// <summary>
	/// Adds the node in front of the other children; a node that is already a child moves to the
	/// front.
	/// </summary>
	public void AddChild(FNode node)
	{
		AddChildAtIndex(node, _childNodes.Count);
	}

	public void AddChildAtIndex(FNode node, int newIndex)
	{
		if (node == null || node == this)
		{
			return;
		}

		if (node.container == this)
		{
			MoveChildToIndex(node, newIndex);
			return;
		}

		if (node.container != null)
		{
			node.RemoveFromContainer();
		}

		newIndex = Mathf.Clamp(newIndex, 0, _childNodes.Count);
		_childNodes.Insert(newIndex, node);
		node.SetContainer(this);

		if (_isOnStage)
		{
			node.HandleAddedToStage();
		}
	}

	public void RemoveChild(FNode node)
	{
		if (node == null || node.container != this)
		{
			return;
		}

		if (node.isOnStage)
		{
			node.HandleRemovedFromStage();
		}

		_childNodes.Remove(node);
		node.SetContainer(null);
	}

	public void RemoveAllChildren()
	{
		List<FNode> children = new List<FNode>(_childNodes);

		for (int i = 0; i < children.Count; i++)
		{
			RemoveChild(children[i]);
		}
	}

	public FNode GetChildAt(int index)
	{
		return _childNodes[index];
	}

	public int GetChildCount()
	{
		return _childNodes.Count;
	}

	internal void MoveChildToIndex(FNode node, int newIndex)
	{
		int oldIndex = _childNodes.IndexOf(node);

		if (oldIndex < 0)
		{
			return;
		}

		_childNodes.RemoveAt(oldIndex);
		newIndex = Mathf.Clamp(newIndex, 0, _childNodes.Count);
		_childNodes.Insert(newIndex, node);
	}

	internal void MoveChildBehind(FNode node, FNode otherNode)
	{
		_childNodes.Remove(node);
		_childNodes.Insert(_childNodes.IndexOf(otherNode), node);
	}

	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();

		List<FNode> children = new List<FNode>(_childNodes);

		for (int i = 0; i < children.Count; i++)
		{
			// A child taken out by an earlier child's handler is no longer ours to add.
			if (children[i].container == this && !children[i].isOnStage)
			{
				children[i].HandleAddedToStage();
			}
		}
	}

	public override void HandleRemovedFromStage()
	{
		base.HandleRemovedFromStage();

		List<FNode> children = new List<FNode>(_childNodes);

		for (int i = 0; i < children.Count; i++)
		{
			if (children[i].container == this && children[i].isOnStage)
			{
				children[i].HandleRemovedFromStage();
			}
		}
	}

	internal override void Redraw(FMatrix parentMatrix, float parentAlpha)
	{
		base.Redraw(parentMatrix, parentAlpha);

		for (int i = 0; i < _childNodes.Count; i++)
		{
			_childNodes[i].Redraw(_concatenatedMatrix, _concatenatedAlpha);
		}
	}
}

public class FStage : FContainer
{
	private string _name;

	/// <summary>
	/// A stage is its own stage from the start; Futile.AddStage puts it on the screen.
	/// </summary>
	public FStage(string name) : base()
	{
		_name = name;
		_stage = this;
		_isOnStage = true;
	}

	public string name
	{
		get { return _name; }
	}
}
