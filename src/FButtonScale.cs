using UnityEngine;

/// <summary>
/// A button whose sprite (and content) shrinks a little while it is pressed.
/// </summary>
public class FButtonScale : FButton
{
	private const float PRESSED_SCALE = 0.9f;

	public bool scaleOnPress = true;

	/// <summary>
	/// Seconds the last press was held.
	/// </summary>
	public float downTime;

	private float _pressScale = 1.0f;
	private float _downStartTime;
	private FNode _content;
	private float _contentScale = 1.0f;

	public FButtonScale(string elementName) : this(elementName, 0.0f)
	{
	}

	public FButtonScale(string elementName, float expansion) : base(elementName)
	{
		// Set once here, so the hit rect keeps its size while the sprite shrinks.
		hitRect = hitRect.CloneWithExpansion(expansion);
	}

	public FNode content
	{
		get { return _content; }
		set
		{
			_content = value;

			if (_content != null)
			{
				if (_content.container != this)
				{
					AddChild(_content);
				}
				_contentScale = _content.scale;
				_content.scale = _contentScale * _pressScale;
			}
		}
	}

	/// <summary>
	/// Stretches the background to hold content of this width with a margin, never narrower than
	/// its element, and widens the hit rect along.
	/// </summary>
	public void UpdateWidth(float width)
	{
		float elementWidth = _sprite.element.sourceSize.x;
		float oldWidth = _sprite.scaleX / _pressScale * elementWidth;
		float newScaleX = Mathf.Max(1.0f, (width + Defines.GUI_SPACING * 8.0f) / elementWidth);
		float newWidth = newScaleX * elementWidth;

		_sprite.scaleX = newScaleX * _pressScale;

		Rect rect = hitRect;
		rect.xMin -= (newWidth - oldWidth) * _sprite.anchorX;
		rect.xMax += (newWidth - oldWidth) * (1.0f - _sprite.anchorX);
		hitRect = rect;

		HandleUpdateScale();
	}

	protected virtual void HandleUpdateScale()
	{
		if (_content != null)
		{
			_content.scale = _contentScale * _pressScale;
		}
	}

	private void SetPressScale(float pressScale)
	{
		if (pressScale == _pressScale)
		{
			return;
		}

		// The sprite's own scale (e.g. stretched by UpdateWidth) is kept and multiplied.
		float baseScaleX = _sprite.scaleX / _pressScale;
		float baseScaleY = _sprite.scaleY / _pressScale;

		_pressScale = pressScale;
		_sprite.scaleX = baseScaleX * _pressScale;
		_sprite.scaleY = baseScaleY * _pressScale;

		HandleUpdateScale();
	}

	private void UpdatePressed(bool pressed)
	{
		SetPressScale((pressed && scaleOnPress) ? PRESSED_SCALE : 1.0f);
	}

	public override bool HandleSingleTouchBegan(FTouch touch)
	{
		bool began = base.HandleSingleTouchBegan(touch);

		if (began)
		{
			_downStartTime = Time.time;
			UpdatePressed(true);
		}

		return began;
	}

	public override void HandleSingleTouchMoved(FTouch touch)
	{
		UpdatePressed(hitRect.Contains(GlobalToLocal(touch.position)));

		base.HandleSingleTouchMoved(touch);
	}

	public override void HandleSingleTouchEnded(FTouch touch)
	{
		// Set before the release is signalled, so its handlers read this press.
		downTime = Time.time - _downStartTime;
		UpdatePressed(false);

		base.HandleSingleTouchEnded(touch);
	}

	public override void HandleSingleTouchCanceled(FTouch touch)
	{
		downTime = Time.time - _downStartTime;
		UpdatePressed(false);

		base.HandleSingleTouchCanceled(touch);
	}

	public override void HandleRemovedFromStage()
	{
		UpdatePressed(false);

		base.HandleRemovedFromStage();
	}
}
