/*
 * Builds the menu dialog: a sound-effects checkbox, then a column of large buttons widened to a
 * common width, with the mediation test button only when addHeyzap is true. Button subscriptions
 * are made on stage entry and dropped on removal. HandleButtonRelease acts on whichever button
 * fired. It toggles saved settings, opens a nested credits or achievements dialog, or calls an
 * outside service. Each toggle saves Settings at once and updates its checkbox image.
 */
using UnityEngine;

public class DialogSettings : Dialog
{
	private FSliceSprite _dialog;
	private FButtonScale _buttonClose;
	private FButton _buttonSoundFx;
	private FButton _buttonReminders;
	private float _maxWidth;
	private FButtonScale _buttonLeaderboards;
	private FButtonScale _buttonAchievements;
	private FButtonScale _buttonReplays;
	private FButtonScale _buttonHeyzap;
	private FButtonScale _buttonFacebookJalneRen;
	private FButtonScale _buttonCredits;

	public DialogSettings(bool addHeyzap) : base("DialogSettings")
	{
		_darkenBackground = true;
		_darkenColor = Defines.DIALOG_DARKEN_COLOR;

		FSpacer mainSpacer = new FSpacer(FSpacerType.Vertical);
		mainSpacer.spacing = Defines.GUI_SPACING;
		mainSpacer.marginTop = Defines.GUI_SPACING * 3;
		mainSpacer.marginBottom = Defines.GUI_SPACING * 3;
		mainSpacer.marginLeft = Defines.GUI_SPACING * 4;
		mainSpacer.marginRight = Defines.GUI_SPACING * 4;
		AddChild(mainSpacer);
		
		FLabel header = Effects.CreateHeader(TextManager.GetInstance().GetText("MENU"));
		mainSpacer.AddChild(header);
		
		FSpacer soundFxSpacer = new FSpacer(FSpacerType.Horizontal);
		soundFxSpacer.spacing = Defines.GUI_SPACING * 2;
		FLabel labelSoundFx = new FLabel("Font", TextManager.GetInstance().GetText("SOUND_FXS"));
		labelSoundFx.color = Defines.TEXT_COLOR;
		soundFxSpacer.AddChild(labelSoundFx);
		_buttonSoundFx = new FButton("Checkbox_On");
		soundFxSpacer.AddChild(_buttonSoundFx);
		// Sets the checkbox image and applies the saved volume before the dialog is shown.
		UpdateSoundFxButton();
		soundFxSpacer.UpdatePositions();
		mainSpacer.AddChild(soundFxSpacer);
		
		FSpacer buttonSpacer = new FSpacer(FSpacerType.Vertical);
		buttonSpacer.marginTop = Defines.GUI_SPACING * 1;
		buttonSpacer.spacing = Defines.GUI_SPACING * 2;
		mainSpacer.AddChild(buttonSpacer);
		
		_buttonLeaderboards = Effects.CreateBigButton("Button_Red", TextManager.GetInstance().GetText("LEADERBOARDS"));
		buttonSpacer.AddChild(_buttonLeaderboards);
		// _maxWidth tracks the widest button so far, and after all buttons are made each one is
		// widened to it. With buttons 300, 340 and 320 wide, all end at 340.
		_maxWidth = _buttonLeaderboards.sprite.width;
		
		_buttonAchievements = Effects.CreateBigButton("Button_Red", TextManager.GetInstance().GetText("ACHIEVEMENTS"));
		buttonSpacer.AddChild(_buttonAchievements);
		_maxWidth = Mathf.Max(_maxWidth, _buttonAchievements.sprite.width);
		
		if(addHeyzap)
		{
			_buttonHeyzap = Effects.CreateBigButton("Button_Red", "Heyzap");
			buttonSpacer.AddChild(_buttonHeyzap);
			_maxWidth = Mathf.Max(_maxWidth, _buttonHeyzap.sprite.width);
		}
		
		// Built by hand to hold a logo beside a label. Its width is set from that content before
		// it is compared with the others.
		_buttonFacebookJalneRen = new FButtonScale("Button_Red", 10);
		
		FSpacer buttonFacebookContent = new FSpacer(FSpacerType.Horizontal);
		buttonFacebookContent.y = -2;
		buttonFacebookContent.spacing = Defines.GUI_SPACING;

		FSprite logo = new FSprite("Facebook_Small");
		logo.y = 4;
		buttonFacebookContent.AddChild(logo);

		FLabel labelFacebook = new FLabel("Font", "JalneRen");
		buttonFacebookContent.AddChild(labelFacebook);

		buttonFacebookContent.UpdatePositions();
		
		_buttonFacebookJalneRen.AddChild(buttonFacebookContent);
		_buttonFacebookJalneRen.UpdateWidth(buttonFacebookContent.width);
		_maxWidth = Mathf.Max(_maxWidth, _buttonFacebookJalneRen.sprite.width);
		
		_buttonFacebookJalneRen.content = buttonFacebookContent;
		
		buttonSpacer.AddChild(_buttonFacebookJalneRen);
		
		_buttonCredits = Effects.CreateBigButton("Button_Red", TextManager.GetInstance().GetText("CREDITS"));
		buttonSpacer.AddChild(_buttonCredits);
		_maxWidth = Mathf.Max(_maxWidth, _buttonCredits.sprite.width);
		
		// The widths are made equal before buttonSpacer lays out, so the positions use the final
		// widths.
		_buttonLeaderboards.UpdateWidth(_maxWidth);
		_buttonAchievements.UpdateWidth(_maxWidth);
		
		if(_buttonHeyzap != null)
		{
			_buttonHeyzap.UpdateWidth(_maxWidth);
		}
		
		_buttonFacebookJalneRen.UpdateWidth(_maxWidth);
		_buttonCredits.UpdateWidth(_maxWidth);
		
		buttonSpacer.UpdatePositions();

		mainSpacer.UpdatePositions();
		
		_dialog = new FSliceSprite("Dialog", mainSpacer.width, mainSpacer.height, 10, 10, 10, 10);
		AddChild(_dialog);
		_dialog.MoveToBack();

		FitToScreen(mainSpacer.height);
		
		_buttonClose = new FButtonScale("Button_Close", 10);
		_buttonClose.SetColors(Defines.HEADER_TEXT_COLOR, Defines.TEXT_HIGHSCORE_HIGHLIGHT_COLOR);
		_buttonClose.hitRect = _buttonClose.hitRect.CloneWithExpansion(3);
		_buttonClose.data = "Close";
		// The close button is inset from the top-right corner by three quarters of its size. A
		// header wider than the space left is squeezed horizontally.
		_buttonClose.x = _dialog.width * 0.5f - _buttonClose.sprite.width * 0.75f;
		_buttonClose.y = _dialog.height * 0.5f - _buttonClose.sprite.height * 0.75f;
		mainSpacer.AddStaticChild(_buttonClose);
		
		float widthLeft = _dialog.width - _buttonClose.sprite.width * 2.0f - _buttonClose.sprite.width * 0.75f;
		
		if(header.textRect.width > widthLeft)
		{
			header.scaleX = widthLeft / header.textRect.width * 2.0f;
		}
	}

	public override void HandleAddedToStage()
	{
		_buttonSoundFx.SignalRelease += HandleButtonRelease;
		
		// Buttons that may be absent are subscribed only when they exist.
		if(_buttonReminders != null)
		{
			_buttonReminders.SignalRelease += HandleButtonRelease;
		}
		
		_buttonCredits.SignalRelease += HandleButtonRelease;
		_buttonLeaderboards.SignalRelease += HandleButtonRelease;
		_buttonAchievements.SignalRelease += HandleButtonRelease;
		
		if(_buttonReplays != null)
		{
			_buttonReplays.SignalRelease += HandleButtonRelease;
		}
		
		if(_buttonHeyzap != null)
		{
			_buttonHeyzap.SignalRelease += HandleButtonRelease;
		}
		
		_buttonFacebookJalneRen.SignalRelease += HandleButtonRelease;
		_buttonClose.SignalRelease += HandleButtonRelease;

		base.HandleAddedToStage();
	}
	
	public override void HandleRemovedFromStage()
	{
		_buttonSoundFx.SignalRelease -= HandleButtonRelease;
		
		if(_buttonReminders != null)
		{
			_buttonReminders.SignalRelease -= HandleButtonRelease;
		}
		
		_buttonCredits.SignalRelease -= HandleButtonRelease;
		_buttonLeaderboards.SignalRelease -= HandleButtonRelease;
		_buttonAchievements.SignalRelease -= HandleButtonRelease;
		
		if(_buttonReplays != null)
		{
			_buttonReplays.SignalRelease -= HandleButtonRelease;
		}
		
		if(_buttonHeyzap != null)
		{
			_buttonHeyzap.SignalRelease -= HandleButtonRelease;
		}
		
		_buttonFacebookJalneRen.SignalRelease -= HandleButtonRelease;
		_buttonClose.SignalRelease -= HandleButtonRelease;

		base.HandleRemovedFromStage();
	}
	
	private void HandleButtonRelease(FButton button)
	{
		if(button == _buttonCredits)
		{
			// The credits dialog is added as a child of this dialog and removes itself from its
			// container when it closes.
			Dialog dialog = new DialogCredits();
			dialog.Show(DialogAnimations.GrowShrinkAlpha);
			dialog.DialogClosed += delegate(Dialog d) {
				dialog.RemoveFromContainer();
			};
			AddChild(dialog);
		}
		else if(button == _buttonLeaderboards)
		{
			ScoresAndAchievementsManager.instance.ShowLeaderboard(Leaderboards.Best_Score);
		}
		else if(button == _buttonAchievements)
		{
			// When the score service is connected, its own achievements screen is shown. Otherwise
			// the in-game DialogAchievements opens the same way as credits.
			if(ScoresAndAchievementsManager.instance.connected)
			{
				ScoresAndAchievementsManager.instance.ShowAchievements();
			}
			else
			{
				Dialog dialog = new DialogAchievements();
				dialog.Show(DialogAnimations.GrowShrinkAlpha);
				dialog.DialogClosed += delegate(Dialog d) {
					dialog.RemoveFromContainer();
				};
				AddChild(dialog);
			}
		}
		else if(button == _buttonHeyzap)
		{
			Heyzap.HeyzapAds.ShowMediationTestSuite();
		}
		else if(button == _buttonFacebookJalneRen)
		{
			SwingGameMain.instance.OpenFacebookPageJalneRen();
		}
		else if(button == _buttonSoundFx)
		{
			// Flips the saved flag and saves it. The new volume is applied through
			// UpdateSoundFxButton before the click sound plays.
			Settings.instance.soundFxOn = !Settings.instance.soundFxOn;
			Settings.instance.Save();
			UpdateSoundFxButton();
			
				SoundPlayer.instance.PlaySound("Button");
		}
		else if(button == _buttonReminders)
		{
			Settings.instance.remindersOn = !Settings.instance.remindersOn;
			Settings.instance.Save();
			UpdateRemindersButton();
			
				SoundPlayer.instance.PlaySound("Button");
		}
		else if(button == _buttonClose)
		{
			// Only the close button's subscription is dropped here. The others stay until
			// HandleRemovedFromStage.
			Hide(DialogAnimations.GrowShrinkAlpha);
			
			_lastPressedButtonData = button.data;
			
			if(_buttonClose != null)
			{
				_buttonClose.SignalRelease -= HandleButtonRelease;
			}
		}
	}
	
	private void UpdateSoundFxButton()
	{
		if(Settings.instance.soundFxOn)
		{
			_buttonSoundFx.sprite.element = Futile.atlasManager.GetElementWithName("Checkbox_On");
		}
		else
		{
			_buttonSoundFx.sprite.element = Futile.atlasManager.GetElementWithName("Checkbox_Off");
		}
		
		// Sets the volume of the "Sound FXs" group to 1 or 0, so the toggle works through volume.
		SoundPlayer.instance.SetVolume("Sound FXs", Settings.instance.soundFxOn ? 1.0f : 0.0f);
	}
	
	private void UpdateRemindersButton()
	{
		// Turning reminders on asks for notification permission. Turning them off clears
		// notifications through FreeGiftManager.
		if(Settings.instance.remindersOn)
		{
			_buttonReminders.sprite.element = Futile.atlasManager.GetElementWithName("Checkbox_On");
			FreeGiftManager.instance.AskForNotificationPermission();
		}
		else
		{
			_buttonReminders.sprite.element = Futile.atlasManager.GetElementWithName("Checkbox_Off");
			FreeGiftManager.instance.ClearNotifications();
		}
	}
}
