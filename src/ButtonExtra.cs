/// <summary>
/// A round button that builds its face from the GameOverExtraButtons value it is given and animates
/// it each frame. The constructor starts from the red round sprite. Blue types swap in blue
/// elements, and each type stacks its label and icons in an FSpacer that is laid out once and then
/// added as a child. Update must be called every frame with the elapsed time. It alternates the
/// sprite between its normal and blink elements and keeps the NextFreeGift countdown text current.
/// It toggles the Unlock badge between two frames and wobbles the rotation. HandleUpdateScale keeps
/// the spacer's scale equal to the sprite's.
/// </summary>
public class ButtonExtra : FButtonScale
{
	public ButtonExtra(GameOverExtraButtons type) : base("Button_Round_Red", 10.0f)
	{
		// The red element from the base constructor is kept as the normal element; the blue cases
		// below read it again after swapping the sprite.
		_normalElement = this._sprite.element;
		_blinkElement = Futile.atlasManager.GetElementWithName("Button_Round_Red_Blink");

		_type = type;

		switch (type)
		{
			case GameOverExtraButtons.FreeGift:
				{
					_spacer = new FSpacer(FSpacerType.Vertical, false);
					
					_text = new FLabel("Font", TextManager.GetInstance().GetText("FREE"));
					// Shrinks the label against 70% of the button sprite's width, so longer text
					// stays within the round face.
					Effects.ScaleToFitWidth(_text, this._sprite.width * 0.7f);
					_spacer.AddChild(_text);

					FSprite sprite = new FSprite("Gift");
					_spacer.AddChild(sprite);
					
					// Laid out only after both children are added, so the positions account for
					// the label and the gift icon.
					_spacer.UpdatePositions();
					AddChild(_spacer);

					_blink = true;
				}
				break;

			case GameOverExtraButtons.Gift:
				{
					// The blink element is replaced before the sprite is switched to blue, and the
					// normal element is read again afterwards, so Update alternates between the
					// two blue elements instead of the red ones.
					_blinkElement = Futile.atlasManager.GetElementWithName("Button_Round_Blue_Blink");
					
					this._sprite.SetElementByName("Button_Round_Blue");
					_normalElement = this._sprite.element;
					
					// All three names are the blue one, so no base button state falls back to the
					// red element from the base constructor.
					this.SetElements("Button_Round_Blue","Button_Round_Blue","Button_Round_Blue");
					
					_spacer = new FSpacer(FSpacerType.Horizontal, false);
					_spacer.spacing = Defines.GUI_SPACING;
					
					_text = new FLabel("Font", "+");
					_spacer.AddChild(_text);

					FSprite sprite = new FSprite("Diamond");
					_spacer.AddChild(sprite);
					
					_spacer.UpdatePositions();

					AddChild(_spacer);

					_blink = true;
					// Gift, NextFreeGift and ToGo turn off the press scaling.
					scaleOnPress = false;
				}
				break;

			case GameOverExtraButtons.WatchVideo:
				{
					_spacer = new FSpacer(FSpacerType.Vertical, false);
					_spacer.spacing = Defines.GUI_SPACING * 0.5f;

					_text = new FLabel("Font", TextManager.GetInstance().GetText("EARN"));
					Effects.ScaleToFitWidth(_text, this._sprite.width * 0.7f);
					_spacer.AddChild(_text);

					FSprite sprite = new FSprite("Watch");
					_spacer.AddChild(sprite);

					_spacer.UpdatePositions();
					AddChild(_spacer);

					_blink				= true;
				}
				break;

			case GameOverExtraButtons.Unlock:
				{
					_spacer = new FSpacer(FSpacerType.Vertical, false);
					_spacer.spacing = Defines.GUI_SPACING * 0.5f;

					// Only Unlock sets both frames, and Update animates the badge only when both
					// are non-null, so every other type skips the badge animation.
					_animationFrame1	= Futile.atlasManager.GetElementWithName("New_Character");
					_animationFrame2	= Futile.atlasManager.GetElementWithName("New_Character_2");

					FSprite sprite = new FSprite("New_Character");
					_badge = sprite;

					_spacer.AddChild(sprite);

					FSpacer spacer = new FSpacer(FSpacerType.Horizontal, false);
					spacer.spacing = Defines.GUI_SPACING;

					_text = new FLabel("Font", "" + Defines.DIAMONDS_PER_CHARACTER);
					spacer.AddChild(_text);

					FSprite diamond = new FSprite("Diamond");
					diamond.scale = 0.7f;
					diamond.y = 2;
					spacer.AddChild(diamond);

					// The inner price row is laid out before being added, so its size is settled
					// when the outer vertical spacer positions it.
					spacer.UpdatePositions();
					_spacer.AddChild(spacer);

					_spacer.UpdatePositions();
					AddChild(_spacer);

					_blink				= true;
				}
				break;

			case GameOverExtraButtons.Facebook:
				{
					_spacer = new FSpacer(FSpacerType.Vertical, false);

					FSprite sprite = new FSprite("Facebook");
					_spacer.AddChild(sprite);

					_spacer.UpdatePositions();
					AddChild(_spacer);

					_blink = true;
				}
				break;

			case GameOverExtraButtons.Rate:
				{
					_spacer = new FSpacer(FSpacerType.Vertical, false);

					FSprite sprite = new FSprite("Rate");
					_spacer.AddChild(sprite);

					_spacer.UpdatePositions();
					AddChild(_spacer);

					_blink = true;
				}
				break;

			case GameOverExtraButtons.NextFreeGift:
				{
					// NextFreeGift leaves _blink false, so it never blinks, and its "-" label is
					// overwritten by the countdown on every Update.
					_blinkElement = Futile.atlasManager.GetElementWithName("Button_Round_Blue_Blink");
					
					this._sprite.SetElementByName("Button_Round_Blue");
					_normalElement = this._sprite.element;
					
					this.SetElements("Button_Round_Blue", "Button_Round_Blue", "Button_Round_Blue");
					
					_spacer = new FSpacer(FSpacerType.Vertical, false);
					_spacer.spacing = Defines.GUI_SPACING * 0.5f;

					FSprite sprite = new FSprite("Gift");
					_spacer.AddChild(sprite);
					
					_text = new FLabel("Font", "-");
					_text.scale = 0.8f;
					_spacer.AddChild(_text);

					FSprite empty = new FSprite("Empty");
					// An invisible sprite of fixed height pads the bottom of the stack.
					empty.height = Defines.GUI_SPACING;
					_spacer.AddChild(empty);
					
					_spacer.UpdatePositions();

					AddChild(_spacer);

					scaleOnPress = false;
				}
				break;

			case GameOverExtraButtons.ToGo:
				{
					_blinkElement = Futile.atlasManager.GetElementWithName("Button_Round_Blue_Blink");

					this._sprite.SetElementByName("Button_Round_Blue");
					_normalElement = this._sprite.element;

					this.SetElements("Button_Round_Blue", "Button_Round_Blue", "Button_Round_Blue");

					_spacer = new FSpacer(FSpacerType.Vertical, false);
					_spacer.spacing = Defines.GUI_SPACING;

					FSprite sprite = new FSprite("Diamond");
					sprite.scale = 1.3f;
					_spacer.AddChild(sprite);

					// The "-" is only a placeholder until UpdateText is called.
					_text = new FLabel("Font", "-");
					_spacer.AddChild(_text);

					_spacer.UpdatePositions();

					AddChild(_spacer);

					scaleOnPress = false;
				}
				break;
		}
	}

	private FAtlasElement _normalElement;
	private FAtlasElement _blinkElement;
	/// <summary>
	/// Blink phase in radians; it grows only while blinking, is reset to 0 otherwise, and also
	/// drives the rotation wobble.
	/// </summary>
	private float _blinkProgress;
	private bool _blink;
	private FSpacer _spacer;
	private FLabel _text;
	private FSprite _badge;
	private GameOverExtraButtons _type;
	
	private FAtlasElement _animationFrame1;
	private FAtlasElement _animationFrame2;
	private int _currentFrame;
	private float _animationProgress;

	/// <summary>
	/// Only types that create a label set _text; Facebook and Rate leave it null.
	/// </summary>
	public void UpdateText(string text)
	{
		_text.text = text;
		// The new text can change the label's width, so the spacer is laid out again.
		_spacer.UpdatePositions();
	}

	protected override void HandleUpdateScale()
	{
		base.HandleUpdateScale();
		// The content follows the sprite's scale, so the icons and text shrink and grow with the
		// button.
		_spacer.scale = _sprite.scale;
	}

	public bool blink
	{
		set { _blink = value; }
		get { return _blink; }
	}

	public void Update(float time)
	{
		if (_type == GameOverExtraButtons.NextFreeGift)
		{
			_text.text = FreeGiftManager.instance.GetTimeUntilNextGift();
		}

		if (_blink)
		{
			float prevProgress = _blinkProgress;

			// At 12.5 radians per second, one sine period is 2π/12.5 ≈ 0.5 s, so the element swaps
			// roughly every quarter second.
			_blinkProgress += time * 12.5f;

			// The sprite changes only when the sine changes sign between the previous and new
			// phase: rising through zero restores the normal element, and falling through zero
			// shows the blink element.
			if (Mathf.Sin(prevProgress) < 0 && Mathf.Sin(_blinkProgress) > 0)
			{
				_sprite.element = _normalElement;
			}

			if (Mathf.Sin(prevProgress) > 0 && Mathf.Sin(_blinkProgress) < 0)
			{
				_sprite.element = _blinkElement;
			}
		}
		else
		{
			// A zero phase also makes the rotation below sin(0)·7 = 0, so a non-blinking button
			// sits upright.
			_blinkProgress = 0;
		}


		if (_animationFrame1 != null && _animationFrame2 != null)
		{
			_animationProgress += time * 1.5f;

			// The frame is the integer part of the progress mod 2. At 1.5 units per second, the
			// frame flips every ≈0.67 s; for example, progress 1.2 gives frame 1, which is
			// New_Character_2.
			int frame = (int)_animationProgress % 2;

			// The badge element is assigned only when the frame changes, not on every call.
			if (frame != _currentFrame)
			{
				_currentFrame = frame;
				_badge.element = (_currentFrame == 0) ? _animationFrame1 : _animationFrame2;
			}
		}

		// Half the blink rate gives a wobble period of about 1 s, with a swing of ±7.
		rotation = Mathf.Sin(_blinkProgress * 0.5f) * 7;
	}
}
