/*
 * Builds a scrollable character picker: a header, an unlocked count, a randomize checkbox, an
 * optional tile with a social-page unlock button, then rows of three character tiles. The
 * constructor lays everything out once in a vertical spacer and sizes the background to it. While
 * on stage, Update moves the container by the scroller position and pins the close button and
 * header bar near the screen top. The touch handlers drive the scroller and treat short taps as
 * tile selection. The chosen character is saved in Settings and marked by one shared selector
 * sprite, and the scroll position is kept in a static field between openings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DialogCharacters : Dialog, FCapturedTouchableInterface, FSingleTouchableInterface
{
	/// <summary>
	/// Shared by all instances, so a reopened dialog returns to where the last one was closed. It
	/// starts at float.MaxValue, which the constructor clamps to the scroller's upper bound, so the
	/// first opening starts at the top.
	/// </summary>
	private static float _lastScrollPosition = float.MaxValue;
	
	private FLabel _header;
	private FSliceSprite _dialog;
	private FButtonScale _buttonClose;
	private FButton _buttonRandom;
	private FSprite _headerBar;
	/// <summary>
	/// The close button's laid-out y. Update never lets the button rise above it, and the header
	/// bar fade is measured from it.
	/// </summary>
	private float _maxButtonCloseY;
	
	/// <summary>
	/// Every tile created, in creation order. Both the selector update and the tap hit test search
	/// this list.
	/// </summary>
	private List<CharacterView> _characterViews = new List<CharacterView>();
	
	/// <summary>
	/// One selector sprite is reused and moved from tile to tile, instead of being created for each
	/// tile.
	/// </summary>
	private FSprite _characterSelector;
	private CharacterView _selectedCharacterView;
	
	private FButtonScale _buttonFacebookTelbetor;
	private bool _bounceButtonFacebookTelbetor;
	/// <summary>
	/// Runs from 0 to 1 during the bounce that plays when the locked tile with the social-page
	/// button is tapped.
	/// </summary>
	private float _bounceButtonFacebookTelbetorProgress;
		
	private FLabel _labelUnlocked;
	
	private RXScroller _scroller;
	private float _scrollSpeed;
	private float _scrollStartX;
	private float _scrollStartY;
	private float _scrollPreviousY;
	private float _boundsMin;
	private float _boundsMax;
	
	public DialogCharacters() : base("DialogCharacters")
	{		
		_darkenBackground = true;
		_darkenColor = Defines.DIALOG_DARKEN_COLOR;
		_darkenConsumesClicks = false;

		FSpacer mainSpacer = new FSpacer(FSpacerType.Vertical);
		mainSpacer.spacing = Defines.GUI_SPACING * 0;
		mainSpacer.marginTop = Defines.GUI_SPACING * 2;
		mainSpacer.marginBottom = Defines.GUI_SPACING * 2;
		mainSpacer.marginLeft = Defines.GUI_SPACING * 2;
		mainSpacer.marginRight = Defines.GUI_SPACING * 2;
		// Automatic layout is off. Positions are computed once, by the UpdatePositions call made
		// after all rows are added.
		mainSpacer.autoUpdate = false;
		AddChild(mainSpacer);

		// The unlocked-count label is shrunk to fit this width.
		float availableWidth = Futile.screen.width - Defines.GUI_SPACING * 8.0f;
					
		_header = Effects.CreateHeader(TextManager.GetInstance().GetText("CHARACTERS"));
		mainSpacer.AddChild(_header);
		
		AddDummyToSpacer(mainSpacer, Defines.GUI_SPACING);
		
		string unlockedText = TextManager.GetInstance().GetText("CHARACTERS_UNLOCKED") + " " + CharacterData.instance.CountUnlockedCharacters() + "/" + CharacterData.instance.GetCharacterCount();
		_labelUnlocked = new FLabel("Font", unlockedText);
		_labelUnlocked.scale = 0.8f;
		_labelUnlocked.color = Defines.TEXT_COLOR;
		Effects.ScaleToFitWidth(_labelUnlocked, availableWidth);
		mainSpacer.AddChild(_labelUnlocked);
		
		AddDummyToSpacer(mainSpacer, Defines.GUI_SPACING * 0.5f);
		
		FSpacer randomSpacer = new FSpacer(FSpacerType.Horizontal);
		randomSpacer.spacing = Defines.GUI_SPACING * 2;
		FLabel randomLabel = new FLabel("Font", TextManager.GetInstance().GetText("RANDOM"));
		randomLabel.scale = 0.8f;
		randomLabel.color = Defines.TEXT_COLOR;
		randomSpacer.AddChild(randomLabel);
		
		_buttonRandom = new FButton("Checkbox_On");
		randomSpacer.AddChild(_buttonRandom);
		
		// The button was created with the on image, so this sets the image that matches the saved
		// setting.
		UpdateRandomButton();
		
		randomSpacer.UpdatePositions();
		mainSpacer.AddChild(randomSpacer);

		AddDummyToSpacer(mainSpacer, Defines.GUI_SPACING);
		
		AddFacebookCharacters(mainSpacer);
		
		CharInfo charLeft = null;
		CharInfo charCenter = null;
		CharInfo charRight = null;
		
		// Tiles are added three per row, starting at index 1. In a last row with fewer characters
		// the empty slots get null, and AddCharactersToSpacer skips them. With 8 characters, i
		// takes 1, 4 and 7, and the last row holds only index 7.
		for(int i = 1; i < CharacterData.instance.GetCharacterCount(); i += 3)
		{
			charLeft = CharacterData.instance.GetCharInfo(i);
			
			if(i + 1 < CharacterData.instance.GetCharacterCount())
			{
				charCenter = CharacterData.instance.GetCharInfo(i + 1);
			}
			else
			{
				charCenter = null;
			}
			
			if(i + 2 < CharacterData.instance.GetCharacterCount())
			{
				charRight = CharacterData.instance.GetCharInfo(i + 2);
			}
			else
			{
				charRight = null;
			}
			
			AddCharactersToSpacer(mainSpacer, availableWidth, charLeft, charCenter, charRight);
		}
		
		AddDummyToSpacer(mainSpacer, Defines.GUI_SPACING * 1);
					
		mainSpacer.UpdatePositions();
		
		// The background is sized to the finished layout and moved to the back so it draws behind
		// the content.
		_dialog = new FSliceSprite("Dialog", (int)mainSpacer.width, (int)mainSpacer.height, 10, 10, 10, 10);
		AddChild(_dialog);
		_dialog.MoveToBack();

		// Scrolling is set up only when the dialog is taller than the screen. Otherwise _scroller
		// stays null, and Update and the touch handlers skip the scrolling.
		if(_dialog.height > Futile.screen.height)
		{
			// The two bounds keep the dialog's top and bottom edges two spacings inside the
			// screen. With a 960-high screen, a 1600-high dialog and spacing 10, the bounds are
			// -340 and 340. At 340, Update sets y to -340, which puts the dialog's top edge at
			// 460, 20 below the screen top.
			_scroller = new RXScroller(0, (Futile.screen.halfHeight - _dialog.height * 0.5f) - Defines.GUI_SPACING * 2.0f, -Futile.screen.halfHeight + _dialog.height * 0.5f + Defines.GUI_SPACING * 2.0f);
			// Restores the saved position, clamped so that any value above the upper bound,
			// including the initial MaxValue, lands on that bound.
			_scroller.SetPos(Mathf.Min(_lastScrollPosition, _scroller.boundsMax));
		}
		
		_headerBar = new FSprite("Blank");
		_headerBar.color = Color.black;
		_headerBar.alpha = 0.5f;
		_headerBar.width = Futile.screen.width * 1.2f;
		_headerBar.height = _header.textRect.height + Defines.GUI_SPACING * 2.0f;
		_headerBar.y = _header.y;
		// The header bar and close button are added after the background was sized, so they do not
		// change its size.
		mainSpacer.AddStaticChild(_headerBar);
		
		_buttonClose = new FButtonScale("Button_Close", 10);
		_buttonClose.SetColors(Defines.HEADER_TEXT_COLOR, Defines.TEXT_HIGHSCORE_HIGHLIGHT_COLOR);
		// Enlarges the close button's touch area by 20 beyond its sprite.
		_buttonClose.hitRect = _buttonClose.hitRect.CloneWithExpansion(20);
		_buttonClose.data = "Close";
		_buttonClose.x = _dialog.width * 0.5f - _buttonClose.sprite.width;
		_buttonClose.y = _header.y;
		_maxButtonCloseY = _buttonClose.y;
		mainSpacer.AddStaticChild(_buttonClose);
		
		// The header bar was added after the header and would otherwise draw over the header text.
		_header.MoveToFront();
		
		_characterSelector = new FSprite("Character_Select");
		// Attaches the selector to the tile of the active character.
		UpdateCharacterSelector();
	}
	
	/// <summary>
	/// Adds an invisible sprite of the given height, used as a vertical gap inside the spacer.
	/// </summary>
	private void AddDummyToSpacer(FSpacer spacer, float height)
	{
		FSprite dummy = new FSprite("Empty");
		dummy.height = height;
		dummy.alpha = 0.0f;
		spacer.AddChild(dummy);
	}
	
	/// <summary>
	/// Adds the character named "Ninja", which is unlocked through a social-page button under its
	/// tile. If that character does not exist, nothing is added and _buttonFacebookTelbetor stays
	/// null.
	/// </summary>
	private void AddFacebookCharacters(FSpacer spacer)
	{
		// The tap handler checks for this same id when it starts the button's bounce.
		CharInfo charInfoTelbetor = CharacterData.instance.GetCharInfo("Ninja");
		
		if(charInfoTelbetor == null)
		{
			return;
		}
		
		FSpacer verticalSpacer = new FSpacer(FSpacerType.Vertical);
		
		FSpacer rowSpacer = new FSpacer(FSpacerType.Horizontal);
		rowSpacer.spacing = Defines.GUI_SPACING * 6;
		verticalSpacer.AddChild(rowSpacer);
		
		CharacterView viewTelbetor = new CharacterView(charInfoTelbetor);
		_characterViews.Add(viewTelbetor);
		rowSpacer.AddChild(viewTelbetor);
				
		_buttonFacebookTelbetor = new FButtonScale("Button_Red_Small", 10);
		_buttonFacebookTelbetor.scale = 0.9f;
		// Places the button so its top edge touches the tile's bottom edge.
		_buttonFacebookTelbetor.y = -viewTelbetor.height * 0.5f - _buttonFacebookTelbetor.sprite.height * 0.5f;
		
		FSpacer buttonFacebookContent = new FSpacer(FSpacerType.Horizontal);
		buttonFacebookContent.y = -2;
		buttonFacebookContent.spacing = Defines.GUI_SPACING;

		FSprite logo = new FSprite("Facebook_Small");
		logo.y = 4;
		buttonFacebookContent.AddChild(logo);

		FLabel labelFacebook = new FLabel("Font", "Telbetor");
		labelFacebook.scale = 0.7f;
		buttonFacebookContent.AddChild(labelFacebook);

		buttonFacebookContent.UpdatePositions();
		
		_buttonFacebookTelbetor.AddChild(buttonFacebookContent);
		_buttonFacebookTelbetor.UpdateWidth(buttonFacebookContent.width);
		
		_buttonFacebookTelbetor.content = buttonFacebookContent;
		
		viewTelbetor.AddStaticChild(_buttonFacebookTelbetor);
		// Stored on the tile so that UpdateCharacterSelector can bring the button in front of the
		// selector.
		viewTelbetor.additionalControl = _buttonFacebookTelbetor;
		
		// The button hangs below the tile as a static child, outside the row's layout. This empty
		// sprite reserves the button's height plus one spacing so the next row does not overlap
		// it.
		FSprite bounceSpacer = new FSprite("Empty");
		bounceSpacer.height = _buttonFacebookTelbetor.sprite.height + Defines.GUI_SPACING;
		verticalSpacer.AddChild(bounceSpacer);
		
		rowSpacer.UpdatePositions();
		verticalSpacer.UpdatePositions();
		
		spacer.AddChild(verticalSpacer);
		
		// Opening the page unlocks the character at once and makes it the active one. The choice
		// is saved, and the selector and unlocked count are refreshed.
		_buttonFacebookTelbetor.SignalRelease += delegate(FButton button) {
			SwingGameMain.instance.OpenFacebookPageTelbetor();

			viewTelbetor.Unlock();
			
			Settings.instance.activeCharacter = viewTelbetor.charInfo.characterId;
			Settings.instance.Save();
				
			UpdateCharacterSelector();
			UpdateUnlockedText();
		};
	}
	
	private void AddCharactersToSpacer(FSpacer spacer, float lineWidth, CharInfo charInfo1, CharInfo charInfo2, CharInfo charInfo3)
	{
		float sumWidth = 0.0f;
		
		FSpacer rowSpacer = new FSpacer(FSpacerType.Horizontal);
		rowSpacer.spacing = 0;
		
		CharacterView view1 = null;
		CharacterView view2 = null;
		CharacterView view3 = null;
		
		if(charInfo1 != null)
		{
			view1 = new CharacterView(charInfo1);
			_characterViews.Add(view1);
			rowSpacer.AddChild(view1);
			sumWidth += view1.width;
		}
		
		if(charInfo2 != null)
		{
			view2 = new CharacterView(charInfo2);
			_characterViews.Add(view2);
			rowSpacer.AddChild(view2);
			sumWidth += view2.width;
		}
		
		if(charInfo3 != null)
		{
			view3 = new CharacterView(charInfo3);
			_characterViews.Add(view3);
			rowSpacer.AddChild(view3);
			sumWidth += view3.width;
		}

		float availableWidth = Futile.screen.width - Defines.GUI_SPACING * 6.0f;
		
		// A row wider than the screen width minus six spacings is shrunk so that each tile takes a
		// third of that width. With a 640 screen, spacing 10 and three 200-wide tiles, 600 exceeds
		// 580, so each tile gets a scale of 193.3 / 200, about 0.97.
		if(sumWidth > availableWidth)
		{
			float tileWidth = availableWidth / 3.0f;
			
			if(view1 != null)
			{
				view1.scale = tileWidth / view1.width;
			}
			
			if(view2 != null)
			{
				view2.scale = tileWidth / view2.width;
			}
			
			if(view3 != null)
			{
				view3.scale = tileWidth / view3.width;
			}
		}
		
		rowSpacer.UpdatePositions();
		
		spacer.AddChild(rowSpacer);
	}
	
	private void AddEmptyRowToSpacer(FSpacer spacer, float lineWidth)
	{
		FSpacer rowSpacer = new FSpacer(FSpacerType.Horizontal);
		rowSpacer.marginTop = Defines.GUI_SPACING;
		rowSpacer.marginBottom = Defines.GUI_SPACING;
		rowSpacer.spacing = Defines.GUI_SPACING;
		
		FSprite rect1 = new FSprite("Character_Preview");
		rect1.color = Color.black;
		rect1.alpha = 0.35f;
		rowSpacer.AddChild(rect1);
		
		FSprite rect2 = new FSprite("Character_Preview");
		rect2.color = Color.black;
		rect2.alpha = 0.35f;
		rowSpacer.AddChild(rect2);
		
		FSprite rect3 = new FSprite("Character_Preview");
		rect3.color = Color.black;
		rect3.alpha = 0.35f;
		rowSpacer.AddChild(rect3);
		
		rowSpacer.UpdatePositions();
		
		spacer.AddChild(rowSpacer);
	}
	
	/// <summary>
	/// Rebuilds the count text in the same form as the constructor, after an unlock changes the
	/// count.
	/// </summary>
	private void UpdateUnlockedText()
	{
		_labelUnlocked.text = TextManager.GetInstance().GetText("CHARACTERS_UNLOCKED") + " " + CharacterData.instance.CountUnlockedCharacters() + "/" + CharacterData.instance.GetCharacterCount();
	}
	
	public override void Show(DialogAnimations animation)
	{
		base.Show(animation);
	}
	
	public override void HandleAddedToStage()
	{
		// Touch input and per-frame updates start only once the dialog is on stage. The close
		// branch of HandleButtonRelease stops both.
		EnableSingleTouch();
		ListenForUpdate(Update);
		
		_buttonClose.SignalRelease += HandleButtonRelease;
		_buttonRandom.SignalRelease += HandleButtonRelease;

		base.HandleAddedToStage();
	}
	
	private void HandleButtonRelease(FButton button)
	{
		// Closing saves the scroll position for the next instance, stops touch input and frame
		// updates, and drops the button subscriptions made in HandleAddedToStage.
		if(button == _buttonClose)
		{
			Hide(DialogAnimations.GrowShrinkAlpha);
			
			_lastPressedButtonData = button.data;
			
			if(_scroller != null)
			{
				_lastScrollPosition = this._scroller.GetPos();
			}
			DisableSingleTouch();
			RemoveListenForUpdate();
			
			_buttonClose.SignalRelease -= HandleButtonRelease;
			_buttonRandom.SignalRelease -= HandleButtonRelease;
		}
		else if(button == _buttonRandom)
		{
			// Toggles whether a random character is used, saves the setting and swaps the checkbox
			// image.
			Settings.instance.randomizeCharacter = !Settings.instance.randomizeCharacter;
			Settings.instance.Save();
			UpdateRandomButton();
			
			SoundPlayer.instance.PlaySound("Button");
		}
	}
	
	public void UpdateCharacterSelector()
	{
		// Detaches the selector from its previous tile first. If no tile matches the active
		// character, the selector stays detached.
		_characterSelector.RemoveFromContainer();
	
		foreach(CharacterView characterView in _characterViews)
		{
			if(characterView.charInfo.characterId.Equals(CharacterData.instance.GetActiveCharacter()))
			{
				characterView.AddStaticChild(_characterSelector);
				
				if(characterView.additionalControl != null)
				{
					// Keeps the tile's extra button above the selector that was just added.
					characterView.additionalControl.MoveToFront();
				}
				
				_selectedCharacterView = characterView;
				_selectedCharacterView.Select();
				
				break;
			}
		}
	}
	
	private void UpdateRandomButton()
	{
		if(Settings.instance.randomizeCharacter)
		{
			_buttonRandom.sprite.element = Futile.atlasManager.GetElementWithName("Checkbox_On");
		}
		else
		{
			_buttonRandom.sprite.element = Futile.atlasManager.GetElementWithName("Checkbox_Off");
		}
	}
	
	/// <summary>
	/// Escape is the Android back key, and here it acts like the close button.
	/// </summary>
	public void Update()
	{
		// The Escape key takes the same path as the close button.
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			HandleButtonRelease(_buttonClose);
		}
	
		if(_scroller != null) this._scroller.Update();
		
		this.x = 0;
		// The container's y is the negated scroll position. Without a scroller, y is left as it
		// is.
		if(_scroller != null) this.y = -this._scroller.GetPos();
		
		// Pins the close button at a fixed distance below the screen top by cancelling the
		// container's y. It is never placed above its laid-out position, so it starts following
		// only once the dialog's top has scrolled off. The header and bar follow the button.
		_buttonClose.y = -y + Futile.screen.halfHeight - _buttonClose.sprite.height * 0.5f - Defines.GUI_SPACING * 4.0f;
		_buttonClose.y = Mathf.Min(_buttonClose.y, _maxButtonCloseY);
		_header.y = _buttonClose.y;
		_headerBar.y = _buttonClose.y;
		// The bar fades in as the button drops below its laid-out position and reaches 0.75 at 50
		// units. For example, 25 units below gives 0.5 × 0.75 = 0.375.
		_headerBar.alpha = NMMath.Lerp(0.0f, 0.75f, Mathf.Clamp01((_maxButtonCloseY - _buttonClose.y) / 50.0f));
		
		if(_selectedCharacterView != null)
		{
			// Only the selected tile is updated each frame.
			_selectedCharacterView.Update(SwingGameMain.time);
		}
		
		if(_bounceButtonFacebookTelbetor)
		{
			// Progress grows at twice the rate of SwingGameMain.time, so the bounce ends after 0.5
			// of it. The sine makes two full swings with an amplitude of 4; progress 0.125 gives a
			// rotation of 4.
			_bounceButtonFacebookTelbetorProgress += 2.0f * SwingGameMain.time;
			_buttonFacebookTelbetor.rotation = Mathf.Sin(_bounceButtonFacebookTelbetorProgress * Mathf.PI * 4.0f) * 4.0f;
			
			if(_bounceButtonFacebookTelbetorProgress >= 1.0f)
			{
				_buttonFacebookTelbetor.rotation = 0.0f;
				_bounceButtonFacebookTelbetor = false;
			}
		}
	}
	
	public bool HandleSingleTouchBegan(FTouch touch)
	{
		// Returning true claims the touch, so the moved and ended calls come here. The start y is
		// kept so that taps can be told apart from drags.
		if(_scroller != null) this._scroller.BeginDrag(touch.position.y);
		_scrollStartY = touch.position.y;
		
		return true;
	}
	
	public void HandleSingleTouchMoved(FTouch touch)
	{
		if(_scroller != null) this._scroller.UpdateDrag(touch.position.y);
	}
	
	public void HandleSingleTouchEnded(FTouch touch)
	{
		if(_scroller != null) this._scroller.EndDrag(touch.position.y);
		
		// A touch that moved less than 10 units counts as a tap. It is hit-tested in each tile's
		// local space, against half the tile's width and height around its origin.
		if(Mathf.Abs(_scrollStartY - touch.position.y) < 10.0f)
		{
			foreach(CharacterView characterView in _characterViews)
			{
				if(characterView.GlobalToLocal(touch.position).x > -characterView.width * 0.5f)
				{
					if(characterView.GlobalToLocal(touch.position).x < characterView.width * 0.5f)
					{
						if(characterView.GlobalToLocal(touch.position).y > -characterView.height * 0.5f)
						{
							if(characterView.GlobalToLocal(touch.position).y < characterView.height * 0.5f)
							{
								// Tapping an unlocked tile makes it active and saves the choice. A
								// locked tile does nothing, unless it is the tile with the
								// social-page button, which then bounces if it is not already
								// bouncing.
								if(characterView.charInfo.unlocked)
								{
									Settings.instance.activeCharacter = characterView.charInfo.characterId;
									Settings.instance.Save();
									UpdateCharacterSelector();
									break;
								}
								else
								{
									if(characterView.charInfo.characterId.Equals("Ninja") && !_bounceButtonFacebookTelbetor)
									{
										_bounceButtonFacebookTelbetor = true;
										_bounceButtonFacebookTelbetorProgress = 0.0f;
									}
								}
							}
						}
					}
				}
			}
		}
	}
	
	public void HandleSingleTouchCanceled(FTouch touch)
	{
		// A cancelled touch goes through the same path, so the scroller's drag is ended.
		HandleSingleTouchEnded(touch);
	}
}
