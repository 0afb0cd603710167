// Stand-in for the Futile 2D framework: FNode (position, scale, rotation, alpha, visibility, the
// place in the tree and on a stage, update and touch registration) and FMatrix (the 2D affine
// transform that takes a node's local points to the screen).
using System;
using UnityEngine;

public class FNode
{
	protected float _x;
	protected float _y;
	protected float _scaleX = 1.0f;
	protected float _scaleY = 1.0f;
	protected float _rotation;
	protected float _alpha = 1.0f;
	protected bool _isVisible = true;

	protected FContainer _container;
	protected FStage _stage;
	protected bool _isOnStage;

	protected FMatrix _matrix = new FMatrix();
	protected FMatrix _concatenatedMatrix = new FMatrix();
	protected float _concatenatedAlpha = 1.0f;
	protected bool _isMatrixDirty = true;

	private Action _updateCallback;
	private bool _isSingleTouchEnabled;
	internal int _touchPriority = -1;

	private static FMatrix _scratchMatrix = new FMatrix();

	public object data;

	public FNode()
	{
	}

	public float x
	{
		get { return _x; }
		set { _x = value; }
	}

	public float y
	{
		get { return _y; }
		set { _y = value; }
	}

	public float scaleX
	{
		get { return _scaleX; }
		set { _scaleX = value; }
	}

	public float scaleY
	{
		get { return _scaleY; }
		set { _scaleY = value; }
	}

	/// <summary>
	/// Reads scaleX; setting it sets both axes.
	/// </summary>
	public float scale
	{
		get { return _scaleX; }
		set
		{
			_scaleX = value;
			_scaleY = value;
		}
	}

	/// <summary>
	/// Degrees, positive turns clockwise on the screen.
	/// </summary>
	public float rotation
	{
		get { return _rotation; }
		set { _rotation = value; }
	}

	public float alpha
	{
		get { return _alpha; }
		set { _alpha = value; }
	}

	public bool isVisible
	{
		get { return _isVisible; }
		set { _isVisible = value; }
	}

	public FContainer container
	{
		get { return _container; }
	}

	/// <summary>
	/// The stage the node is on, null while it is off stage.
	/// </summary>
	public FStage stage
	{
		get { return _stage; }
	}

	/// <summary>
	/// The node's place in drawing order over all stages when touches were last routed; a higher
	/// value is in front.
	/// </summary>
	public int touchPriority
	{
		get { return _touchPriority; }
	}

	internal bool isOnStage
	{
		get { return _isOnStage; }
	}

	internal void SetContainer(FContainer newContainer)
	{
		_container = newContainer;
	}

	public void RemoveFromContainer()
	{
		if (_container != null)
		{
			_container.RemoveChild(this);
		}
	}

	public void MoveToFront()
	{
		if (_container != null)
		{
			_container.MoveChildToIndex(this, _container.GetChildCount() - 1);
		}
	}

	public void MoveToBack()
	{
		if (_container != null)
		{
			_container.MoveChildToIndex(this, 0);
		}
	}

	public void MoveBehindOtherNode(FNode otherNode)
	{
		if (_container != null && otherNode != this && otherNode.container == _container)
		{
			_container.MoveChildBehind(this, otherNode);
		}
	}

	/// <summary>
	/// Called when the node (or a container above it) joins a stage.
	/// </summary>
	public virtual void HandleAddedToStage()
	{
		_isOnStage = true;

		if (_container != null)
		{
			_stage = _container.stage;
		}

		_isMatrixDirty = true;

		if (_updateCallback != null)
		{
			Futile.AddUpdateNode(this);
		}

		if (_isSingleTouchEnabled)
		{
			AddAsTouchTarget();
		}
	}

	/// <summary>
	/// Called when the node (or a container above it) leaves its stage.
	/// </summary>
	public virtual void HandleRemovedFromStage()
	{
		_isOnStage = false;
		_stage = null;

		Futile.RemoveUpdateNode(this);

		if (_isSingleTouchEnabled)
		{
			RemoveAsTouchTarget();
		}
	}

	/// <summary>
	/// The callback runs once a frame, but only while the node is on a stage.
	/// </summary>
	public void ListenForUpdate(Action updateCallback)
	{
		_updateCallback = updateCallback;

		if (_isOnStage)
		{
			Futile.AddUpdateNode(this);
		}
	}

	public void RemoveListenForUpdate()
	{
		_updateCallback = null;
		Futile.RemoveUpdateNode(this);
	}

	internal void CallUpdate()
	{
		if (_isOnStage && _updateCallback != null)
		{
			_updateCallback();
		}
	}

	/// <summary>
	/// Makes the node (which must be an FSingleTouchableInterface) a touch target while it is on a
	/// stage.
	/// </summary>
	public void EnableSingleTouch()
	{
		_isSingleTouchEnabled = true;

		if (_isOnStage)
		{
			AddAsTouchTarget();
		}
	}

	public void DisableSingleTouch()
	{
		_isSingleTouchEnabled = false;
		RemoveAsTouchTarget();
	}

	private void AddAsTouchTarget()
	{
		FSingleTouchableInterface touchable = this as FSingleTouchableInterface;

		if (touchable != null && Futile.touchManager != null)
		{
			Futile.touchManager.AddSingleTouchTarget(touchable);
		}
	}

	private void RemoveAsTouchTarget()
	{
		FSingleTouchableInterface touchable = this as FSingleTouchableInterface;

		if (touchable != null && Futile.touchManager != null)
		{
			Futile.touchManager.RemoveSingleTouchTarget(touchable);
		}
	}

	/// <summary>
	/// True when neither the node nor a container above it is hidden.
	/// </summary>
	internal bool IsAncestryVisible()
	{
		FNode node = this;

		while (node != null)
		{
			if (!node._isVisible)
			{
				return false;
			}

			node = node._container;
		}

		return true;
	}

	private void UpdateLocalMatrix()
	{
		_matrix.SetScaleThenRotate(_x, _y, _scaleX, _scaleY, _rotation * Mathf.Deg2Rad);
	}

	/// <summary>
	/// The node's transform to the screen, computed now from the node and its containers.
	/// </summary>
	public FMatrix GetScreenMatrix()
	{
		FMatrix result = new FMatrix();
		FNode node = this;

		while (node != null)
		{
			node.UpdateLocalMatrix();
			result.ConcatAndCopyValues(result, node._matrix);
			node = node._container;
		}

		return result;
	}

	/// <summary>
	/// From the node's space to the screen's (points, origin at the centre, y up).
	/// </summary>
	public Vector2 LocalToGlobal(Vector2 localVector)
	{
		return GetScreenMatrix().GetNewTransformedVector(localVector);
	}

	/// <summary>
	/// From the screen's space (points, origin at the centre, y up) to the node's.
	/// </summary>
	public Vector2 GlobalToLocal(Vector2 globalVector)
	{
		return GetScreenMatrix().GetInverse().GetNewTransformedVector(globalVector);
	}

	/// <summary>
	/// Brings the concatenated matrix and alpha up to date for this frame's redraw. Returns true
	/// when the matrix changed since the last redraw.
	/// </summary>
	protected bool UpdateConcatenated(FMatrix parentMatrix, float parentAlpha)
	{
		UpdateLocalMatrix();

		if (parentMatrix == null)
		{
			_scratchMatrix.CopyValues(_matrix);
		}
		else
		{
			_scratchMatrix.ConcatAndCopyValues(_matrix, parentMatrix);
		}

		_concatenatedAlpha = parentAlpha * _alpha;

		bool changed = _isMatrixDirty || !_scratchMatrix.HasSameValues(_concatenatedMatrix);
		_concatenatedMatrix.CopyValues(_scratchMatrix);
		_isMatrixDirty = false;
		return changed;
	}

	/// <summary>
	/// The frame's redraw pass: the framework calls it down each stage's tree.
	/// </summary>
	internal virtual void Redraw(FMatrix parentMatrix, float parentAlpha)
	{
		UpdateConcatenated(parentMatrix, parentAlpha);
	}
}

/// <summary>
/// Takes (x, y) to (a*x + c*y + tx, b*x + d*y + ty).
/// </summary>
public class FMatrix
{
	public float a = 1.0f;
	public float b;
	public float c;
	public float d = 1.0f;
	public float tx;
	public float ty;

	public void SetScaleThenRotate(float x, float y, float scaleX, float scaleY, float rotationInRadians)
	{
		// Clockwise on a y-up screen for a positive angle.
		float sin = (float)Math.Sin(rotationInRadians);
		float cos = (float)Math.Cos(rotationInRadians);

		a = scaleX * cos;
		b = -scaleX * sin;
		c = scaleY * sin;
		d = scaleY * cos;
		tx = x;
		ty = y;
	}

	public void CopyValues(FMatrix other)
	{
		a = other.a;
		b = other.b;
		c = other.c;
		d = other.d;
		tx = other.tx;
		ty = other.ty;
	}

	/// <summary>
	/// Becomes the transform that applies first, then second.
	/// </summary>
	public void ConcatAndCopyValues(FMatrix first, FMatrix second)
	{
		float na = second.a * first.a + second.c * first.b;
		float nb = second.b * first.a + second.d * first.b;
		float nc = second.a * first.c + second.c * first.d;
		float nd = second.b * first.c + second.d * first.d;
		float ntx = second.a * first.tx + second.c * first.ty + second.tx;
		float nty = second.b * first.tx + second.d * first.ty + second.ty;

		a = na;
		b = nb;
		c = nc;
		d = nd;
		tx = ntx;
		ty = nty;
	}

	/// <summary>
	/// A transform with no inverse (a zero scale) inverts to one that maps every point to NaN, so
	/// no hit test passes.
	/// </summary>
	public FMatrix GetInverse()
	{
		FMatrix inverse = new FMatrix();
		float determinant = a * d - b * c;

		if (determinant == 0.0f)
		{
			inverse.a = inverse.b = inverse.c = inverse.d = inverse.tx = inverse.ty = float.NaN;
			return inverse;
		}

		inverse.a = d / determinant;
		inverse.b = -b / determinant;
		inverse.c = -c / determinant;
		inverse.d = a / determinant;
		inverse.tx = (c * ty - d * tx) / determinant;
		inverse.ty = (b * tx - a * ty) / determinant;
		return inverse;
	}

	public bool HasSameValues(FMatrix other)
	{
		return a == other.a && b == other.b && c == other.c && d == other.d && tx == other.tx && ty == other.ty;
	}

	public Vector2 GetNewTransformedVector(Vector2 vector)
	{
		return new Vector2(a * vector.x + c * vector.y + tx, b * vector.x + d * vector.y + ty);
	}

	public void ApplyVector3FromLocalVector2(ref Vector3 outVector, Vector2 localVector, float z)
	{
		outVector.x = a * localVector.x + c * localVector.y + tx;
		outVector.y = b * localVector.x + d * localVector.y + ty;
		outVector.z = z;
	}
}
