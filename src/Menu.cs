/*
 * Builds a main menu screen as a Futile container: a black background, a vertical column holding
 * the logo and stat labels, and a bottom row of buttons. Everything is laid out once in the
 * constructor through spacers whose automatic updates are off. Button releases are forwarded to
 * public events that the owner subscribes to, and the settings event also passes how long the
 * button was held. Setup refreshes the label texts from Stats and LocalAchievements and shows the
 * labels only once a positive best score exists.
 */
using UnityEngine;

public class Menu : FContainer
{
	public delegate void MenuEventHandler ();
	public delegate void MenuEventHandlerWithTime (float downTime);
	
	public event MenuEventHandler PlayPressed;
	public event MenuEventHandler CharactersPressed;
	public event MenuEventHandlerWithTime SettingsPressed;
	public event MenuEventHandler RatePressed;
	public event MenuEventHandler LikePressed;
	
	private FSprite _background;
	private float _backgroundAlpha;
	
	private FSpacer _logoSpacer;
	private FSpacer _labelSpacer;
	private FSpacer _buttonSpacer;
	
	private FSprite _logo;

	private FLabel _scoreLabel;
	private FLabel _gamesPlayedLabel;
	private FLabel _completionLabel;

	private FButtonScale _buttonPlay;
	private FButtonScale _buttonCharacters;
	private FButtonScale _buttonSettings;
	private FButtonScale _buttonRate;
	private FButtonScale _buttonTwitter;
	private FButtonScale _buttonLike;

	public Menu ()
	{
		_background = new FSprite ("Blank");
		_background.color = Color.black;
		_background.width = Futile.screen.width;
		_background.height = Futile.screen.height * 1.5f;
		
		AddChild (_background);
		
		_logoSpacer = new FSpacer (FSpacerType.Vertical, false);
		// With autoUpdate off, this spacer is positioned only at the explicit UpdatePositions
		// calls below.
		_logoSpacer.autoUpdate = false;
		_logoSpacer.spacing = Defines.GUI_SPACING * 4;

		AddChild (_logoSpacer);

		// A transparent sprite 5 units tall that pads the top of the logo column.
		FSprite topSpacer = new FSprite ("Blank");
		topSpacer.alpha = 0;
		topSpacer.height = 5;
		_logoSpacer.AddChild (topSpacer);
		
		// Logo
		_logo = new FSprite ("Logo");
		_logoSpacer.AddChild (_logo);
		
		// ScoreLabel
		_labelSpacer = new FSpacer (FSpacerType.Vertical, false);
		_labelSpacer.autoUpdate = false;
		_labelSpacer.spacing = 0;
		
		_logoSpacer.AddChild (_labelSpacer);
		
		_scoreLabel = new FLabel ("Font", "-");
		_scoreLabel.color = Defines.TEXT_HIGHSCORE_COLOR;
		
		_labelSpacer.AddChild (_scoreLabel);
		
		_gamesPlayedLabel = new FLabel ("Font", "-");
		_gamesPlayedLabel.color = Defines.TEXT_HIGHSCORE_COLOR;
		_gamesPlayedLabel.scale = 0.7f;
		
		_labelSpacer.AddChild (_gamesPlayedLabel);

		// The completion value is formatted with one decimal, and Setup recomputes it each time.
		string completionLabelText = string.Format (TextManager.GetInstance ().GetText ("GAME_COMPLETION"), LocalAchievements.instance.CalcCompletion ().ToString ("N1"));
		_completionLabel = new FLabel ("Font", completionLabelText);
		_completionLabel.color = Defines.TEXT_HIGHSCORE_COLOR;
		_completionLabel.scale = 0.7f;
		
		_labelSpacer.AddChild (_completionLabel);
		
		// The inner label column is laid out before the logo column so that the outer spacer sees
		// its final size.
		_labelSpacer.UpdatePositions ();
		
		_logoSpacer.UpdatePositions ();
		
		FSprite emptyPlaceholderWhyDoIHaveToAddThisNow = new FSprite ("Blank");
		emptyPlaceholderWhyDoIHaveToAddThisNow.width = 0;
		AddChild (emptyPlaceholderWhyDoIHaveToAddThisNow);
		
		// ButtonSpacer
		_buttonSpacer = new FSpacer (FSpacerType.Horizontal, false);
		_buttonSpacer.autoUpdate = false;
		
		AddChild (_buttonSpacer);
		
		FSpacer leftButtonSpacer = new FSpacer (FSpacerType.Vertical, false);
		leftButtonSpacer.autoUpdate = false;
		leftButtonSpacer.spacing = Defines.GUI_SPACING * 3;

		_buttonSpacer.AddChild (leftButtonSpacer);
		
		_buttonCharacters = new FButtonScale ("Button_Characters");
		leftButtonSpacer.AddChild (_buttonCharacters);
		
		_buttonSettings = new FButtonScale ("Button_Settings");
		leftButtonSpacer.AddChild (_buttonSettings);
		
		_buttonPlay = new FButtonScale ("Button_Play");
		_buttonSpacer.AddChild (_buttonPlay);
		
		FSpacer rightButtonSpacer = new FSpacer (FSpacerType.Vertical, false);
		rightButtonSpacer.autoUpdate = false;
		rightButtonSpacer.spacing = Defines.GUI_SPACING * 3;
		
		_buttonSpacer.AddChild (rightButtonSpacer);
		
		_buttonRate = new FButtonScale ("Button_Rate");
		
		_buttonTwitter = new FButtonScale ("Button_Twitter");
		rightButtonSpacer.AddChild (_buttonTwitter);
		
		_buttonLike = new FButtonScale ("Button_Like");
		rightButtonSpacer.AddChild (_buttonLike);

		// Both side columns are laid out first because the row below spaces their finished sizes.
		leftButtonSpacer.UpdatePositions ();
		rightButtonSpacer.UpdatePositions ();

		// The gap centres each side column in the space beside the play button, e.g. screen 640,
		// play 200, characters 100: (640-200)*0.25 - 50 = 60.
		_buttonSpacer.spacing = (Futile.screen.width - _buttonPlay.sprite.width) * 0.25f - _buttonCharacters.sprite.width * 0.5f;

		_buttonSpacer.UpdatePositions ();
		
		_logoSpacer.y = Futile.screen.halfHeight * 0.3f;
		// Because the spacer's y is its centre, adding half its height bottom-aligns the row,
		// which then sits GUI_SPACING*10 above the screen's lower edge.
		_buttonSpacer.y = -Futile.screen.halfHeight + _buttonSpacer.height * 0.5f + Defines.GUI_SPACING * 10;
		
		_buttonPlay.SignalRelease += delegate(FButton button) {
			if (PlayPressed != null)
				PlayPressed ();
		};
		
		_buttonCharacters.SignalRelease += delegate(FButton button) {
			if (CharactersPressed != null)
				CharactersPressed ();
		};
		
		_buttonSettings.SignalRelease += delegate(FButton button) {
			// The hold time is read from the button itself, so this handler expects an
			// FButtonScale.
			float downTime = (button as FButtonScale).downTime;
			if (SettingsPressed != null)
				SettingsPressed (downTime);
		};
		
		_buttonLike.SignalRelease += delegate(FButton button) {
			if (LikePressed != null)
				LikePressed ();
		};
		
		_buttonRate.SignalRelease += delegate(FButton button) {
			if (RatePressed != null)
				RatePressed ();
		};
		
		_buttonTwitter.SignalRelease += delegate(FButton button) {
			// Opens an external page directly instead of raising an event.
			Application.OpenURL ("https://twitter.com/examplestudio");
		};

		// Shifts the whole menu 25 units up, including the background and both spacers.
		y = 25;
	}
	
	public void Setup ()
	{
		_background.alpha = 0;

		_scoreLabel.text = string.Format (TextManager.GetInstance ().GetText ("BEST_SCORE"), Stats.instance.scoreRecord.ToString ("#,##0"));
		_gamesPlayedLabel.text = string.Format (TextManager.GetInstance ().GetText ("GAMES_PLAYED"), Stats.instance.gamesPlayed.ToString ("#,##0"));
		_completionLabel.text = string.Format (TextManager.GetInstance ().GetText ("GAME_COMPLETION"), LocalAchievements.instance.CalcCompletion ().ToString ("N1"));

		// Restores the logo column to its starting height in case it was moved while the menu was
		// shown.
		_logoSpacer.y = Futile.screen.halfHeight * 0.3f;
		
		// The labels are hidden until a best score above zero exists, so a first-time player sees
		// only the logo and buttons.
		if (Stats.instance.scoreRecord > 0)
		{
			_scoreLabel.alpha = 1;
			_gamesPlayedLabel.alpha = 1;
			_completionLabel.alpha = 1;
		}
		else
		{
			_scoreLabel.alpha = 0;
			_gamesPlayedLabel.alpha = 0;
			_completionLabel.alpha = 0;
		}

		_background.alpha = _backgroundAlpha;
	}
}
