// Stand-in for the Futile 2D framework: FButton, a sprite that takes touches. A touch that begins
// inside the hit rect (in the button's space) is the button's; ending inside it fires
// SignalRelease. The button is a touch target while it is on a stage.
using System;
using UnityEngine;

public class FButton : FContainer, FSingleTouchableInterface
{
	protected FSprite _sprite;

	protected FAtlasElement _upElement;
	protected FAtlasElement _downElement;

	protected bool _useColors;
	protected Color _upColor;
	protected Color _downColor;

	protected bool _hasCustomHitRect;
	protected Rect _hitRect;

	protected bool _isTouchDown;

	public event Action<FButton> SignalRelease;

	public FButton(string upElementName) : base()
	{
		_upElement = Futile.atlasManager.GetElementWithName(upElementName);
		_downElement = _upElement;

		_sprite = new FSprite(_upElement);
		AddChild(_sprite);

		EnableSingleTouch();
	}

	public FSprite sprite
	{
		get { return _sprite; }
	}

	/// <summary>
	/// In the button's space. Until it is set, it follows the sprite's rect as the sprite is
	/// moved and scaled.
	/// </summary>
	public Rect hitRect
	{
		get
		{
			if (_hasCustomHitRect)
			{
				return _hitRect;
			}

			Rect rect = _sprite.textureRect;
			float xA = _sprite.x + rect.xMin * _sprite.scaleX;
			float xB = _sprite.x + rect.xMax * _sprite.scaleX;
			float yA = _sprite.y + rect.yMin * _sprite.scaleY;
			float yB = _sprite.y + rect.yMax * _sprite.scaleY;
			return Rect.MinMaxRect(Mathf.Min(xA, xB), Mathf.Min(yA, yB), Mathf.Max(xA, xB), Mathf.Max(yA, yB));
		}
		set
		{
			_hitRect = value;
			_hasCustomHitRect = true;
		}
	}

	public float anchorX
	{
		get { return _sprite.anchorX; }
		set { _sprite.anchorX = value; }
	}

	public float anchorY
	{
		get { return _sprite.anchorY; }
		set { _sprite.anchorY = value; }
	}

	public void SetElements(string upElementName, string downElementName, string overElementName)
	{
		_upElement = Futile.atlasManager.GetElementWithName(upElementName);
		_downElement = Futile.atlasManager.GetElementWithName(downElementName);

		_sprite.element = _isTouchDown ? _downElement : _upElement;
	}

	public void SetColors(Color upColor, Color downColor)
	{
		_useColors = true;
		_upColor = upColor;
		_downColor = downColor;

		_sprite.color = _isTouchDown ? _downColor : _upColor;
	}

	private void ShowDown()
	{
		if (_downElement != _upElement)
		{
			_sprite.element = _downElement;
		}

		if (_useColors)
		{
			_sprite.color = _downColor;
		}
	}

	private void ShowUp()
	{
		if (_downElement != _upElement)
		{
			_sprite.element = _upElement;
		}

		if (_useColors)
		{
			_sprite.color = _upColor;
		}
	}

	private bool IsTouchInside(FTouch touch)
	{
		return hitRect.Contains(GlobalToLocal(touch.position));
	}

	public virtual bool HandleSingleTouchBegan(FTouch touch)
	{
		if (!IsTouchInside(touch))
		{
			return false;
		}

		_isTouchDown = true;
		ShowDown();

		return true;
	}

	/// <summary>
	/// The button looks pressed only while the touch is inside.
	/// </summary>
	public virtual void HandleSingleTouchMoved(FTouch touch)
	{
		if (IsTouchInside(touch))
		{
			ShowDown();
		}
		else
		{
			ShowUp();
		}
	}

	public virtual void HandleSingleTouchEnded(FTouch touch)
	{
		_isTouchDown = false;
		ShowUp();

		if (IsTouchInside(touch) && SignalRelease != null)
		{
			SignalRelease(this);
		}
	}

	public virtual void HandleSingleTouchCanceled(FTouch touch)
	{
		_isTouchDown = false;
		ShowUp();
	}
}
