/*
 * Builds and animates the game-over screen: a logo, the score and record labels, a row of small
 * buttons, a replay button and at most one extra button chosen for each round. The constructor
 * creates every node once and connects each button release to a parameterless event. Setup has to
 * run before each Open: it rebuilds the child list, picks the record text and the extra button,
 * and parks the elements off screen or at scale zero so that Open's staggered tweens can bring
 * them in. Update must run every frame. It moves _state through Opening, Closing and FreeGift,
 * raises the opened and closed events, pays out the free gift, and animates the share-button
 * wobble, the record pulse and the sharing layout.
 */
using UnityEngine;

public class GameOverMenu : FContainer {
	
	/// <summary>
	/// _state picks which branch of Update runs. _progress is the time accumulator for the current
	/// state and is reset to 0 on each transition.
	/// </summary>
	private GameOverMenuStates _state;
	private float _progress;
	private FSprite _background;
	/// <summary>
	/// Update's Opening branch compares the background alpha with exactly this value, so it must
	/// equal the alpha that Open tweens to.
	/// </summary>
	private float _backgroundAlpha = 0.65f;
	
	private FSpacer _gameOverSpacer;
	private FSprite _gameOverShadow;
	private FSprite _gameOver;
	
	private FSpacer _middleSpacer;
	private FSpacer _labelSpacer;
	
	private FLabel _scoreTextLabel;
	private FLabel _scoreLabel;
	private FLabel _recordLabel;
	
	private FSpacer _toGoSpacer;
	private FLabel _toGoLabel;
	private FSprite _toGoBadge;
	/// <summary>
	/// Setup resets this to None. Open slides the to-go row in only when it holds another value,
	/// and Update refreshes its text only for TimeUntilNextFreeGift.
	/// </summary>
	private ToGoTypes _toGoType;
	
	private FSpacer _smallButtonsSpacer;
	
	private FButtonScale _buttonHome;
	private FButtonScale _buttonCharacters;
	private FButtonScale _buttonShare;
	private FButtonScale _buttonAchievements;
	private FButtonScale _buttonLeaderboards;
	private FSpacer _mainButtonsSpacer;
	
	private ButtonExtra _buttonFreeGift;
	private ButtonExtra _buttonGift;
	private ButtonExtra _buttonWatchVideo;
	private ButtonExtra _buttonUnlock;
	private ButtonExtra _buttonFacebook;
	private ButtonExtra _buttonRate;
	private ButtonExtra _buttonNextFreeGift;
	private ButtonExtra _buttonToGo;
	
	private FButtonScale _buttonReplay;
	
	/// <summary>
	/// The one extra button shown beside replay, or null when there is none. It is swapped for
	/// _buttonGift once a gift pays out.
	/// </summary>
	public ButtonExtra _activeButtonExtra;
	/// <summary>
	/// Resting position of the extra button, captured before the shake so the jitter stays around
	/// it and the payout can put the gift button in the same place.
	/// </summary>
	private float _activeButtonExtraX;
	private float _activeButtonExtraY;
	/// <summary>
	/// When true, Open waits 0.5 s instead of 0.1 s after the extra button pops in and before the
	/// replay button pops in.
	/// </summary>
	private bool _giveExtraButtonExtraDelay;
	
	/// <summary>
	/// A full-screen invisible button, created on first use in GiveFreeGift. It is added last, so
	/// it covers the menu and swallows taps until the free gift pays out.
	/// </summary>
	public FButton _buttonClickEater;
	
	private bool _colorshiftRecordLabel;
	private float _colorShiftProgress;
	private float _extraButtonWidth;
	
	private bool _sharing;
	private float _sharingProgress;
	/// <summary>
	/// Background height while sharing: the label block without the small-button row and its 2
	/// spacings, so the buttons' strip is cut away.
	/// </summary>
	private float _backgroundShareHeight;
	private float _buttonShareProgress;
	
	private bool _unlocking;
	
	public event GameOverMenu.GameOverMenuEventHandler GameOverMenuOpened;
	public event GameOverMenu.GameOverMenuEventHandler GameOverMenuClosed;
	public event GameOverMenu.GameOverMenuEventHandler ReplayPressed;
	public event GameOverMenu.GameOverMenuEventHandler FreeGiftPressed;
	public event GameOverMenu.GameOverMenuEventHandler WatchVideoPressed;
	public event GameOverMenu.GameOverMenuEventHandler HomePressed;
	public event GameOverMenu.GameOverMenuEventHandler CharactersPressed;
	public event GameOverMenu.GameOverMenuEventHandler UnlockPressed;
	public event GameOverMenu.GameOverMenuEventHandler FacebookPressed;
	public event GameOverMenu.GameOverMenuEventHandler RatePressed;
	public event GameOverMenu.GameOverMenuEventHandler LeaderboardsPressed;
	public event GameOverMenu.GameOverMenuEventHandler AchievementsPressed;
	public event GameOverMenu.GameOverMenuEventHandler SharePressed;
	
	public GameOverMenu() {
		_background = new FSprite("Blank");
		_background.color = Color.black;
		_background.width = Futile.screen.width * 1.5f;
		
		_gameOverSpacer = new FSpacer(FSpacerType.Horizontal, false);
		_gameOver = new FSprite("Logo");
		_gameOverSpacer.AddChild(_gameOver);
		_gameOverSpacer.UpdatePositions();
		
		_middleSpacer = new FSpacer(FSpacerType.Vertical, false);
		
		_labelSpacer = new FSpacer(FSpacerType.Vertical, false);
		_labelSpacer.marginTop = Defines.GUI_SPACING * 2;
		_labelSpacer.marginBottom = Defines.GUI_SPACING * 2;
		_labelSpacer.autoUpdate = false;
		_middleSpacer.AddChild(_labelSpacer);
		
		_scoreTextLabel = new FLabel("Font", TextManager.GetInstance().GetText("SCORE_GAME_OVER"));
		_scoreTextLabel.color = Defines.TEXT_GAME_OVER_COLOR;
		_labelSpacer.AddChild(_scoreTextLabel);
		
		_scoreLabel = new FLabel("Font_Big", "0");
		_scoreLabel.color = Defines.TEXT_GAME_OVER_COLOR;
		_labelSpacer.AddChild(_scoreLabel);
		
		_recordLabel = new FLabel("Font", "-");
		_recordLabel.color = Defines.TEXT_GAME_OVER_COLOR;
		_labelSpacer.AddChild(_recordLabel);
		
		FSprite spacer1 = new FSprite("Empty");
		spacer1.height = Defines.GUI_SPACING * 0;
		_labelSpacer.AddChild(spacer1);
		
		_toGoSpacer = new FSpacer(FSpacerType.Horizontal, false);
		_toGoSpacer.marginTop = 5;
		_toGoSpacer.marginBottom = 5;
		_toGoSpacer.spacing = Defines.GUI_SPACING;
		
		_toGoLabel = new FLabel("Font", "-");
		_toGoLabel.scale = 0.7f;
		_toGoLabel.color = Defines.TEXT_GAME_OVER_COLOR;
		
		_toGoBadge = new FSprite("Diamond");
		
		_smallButtonsSpacer = new FSpacer(FSpacerType.Horizontal, false);
		_smallButtonsSpacer.spacing = Defines.GUI_SPACING * 2;
		_smallButtonsSpacer.marginTop = 10;
		
		_buttonHome = new FButtonScale("Button_Home", 10);
		_smallButtonsSpacer.AddChild(_buttonHome);
		
		_buttonCharacters = new FButtonScale("Button_Characters", 10);
		_smallButtonsSpacer.AddChild(_buttonCharacters);
		
		_buttonShare = Effects.CreateBigButton ("Button_Red", TextManager.GetInstance().GetText("SHARE"));
		_smallButtonsSpacer.AddChild(_buttonShare);
		
		_buttonLeaderboards = new FButtonScale("Button_Leaderboards", 10);
		_smallButtonsSpacer.AddChild(_buttonLeaderboards);
		
		_buttonAchievements = new FButtonScale("Button_Achievements", 10);
		_smallButtonsSpacer.AddChild(_buttonAchievements);
		
		_smallButtonsSpacer.UpdatePositions();
		
		// If the row is wider than the screen at double spacing, it is laid out again with single
		// spacing; nothing shrinks it further.
		if (_smallButtonsSpacer.width > Futile.screen.width) {
			_smallButtonsSpacer.spacing = Defines.GUI_SPACING;
			_smallButtonsSpacer.UpdatePositions();
		}
		
		_labelSpacer.AddChild(_smallButtonsSpacer);
		_labelSpacer.UpdatePositions();
		
		_background.height = _labelSpacer.height;
		_backgroundShareHeight = _labelSpacer.height - _smallButtonsSpacer.height - Defines.GUI_SPACING * 2;
		
		_mainButtonsSpacer = new FSpacer(FSpacerType.Horizontal, true);
		_mainButtonsSpacer.spacing = Defines.GUI_SPACING * 2;
		
		_buttonReplay = new FButtonScale("Button_Replay", 10);
		
		_buttonFreeGift = new ButtonExtra(GameOverExtraButtons.FreeGift);
		_buttonGift = new ButtonExtra(GameOverExtraButtons.Gift);
		_buttonWatchVideo = new ButtonExtra(GameOverExtraButtons.WatchVideo);
		_buttonUnlock = new ButtonExtra(GameOverExtraButtons.Unlock);
		_buttonFacebook = new ButtonExtra(GameOverExtraButtons.Facebook);
		_buttonRate = new ButtonExtra(GameOverExtraButtons.Rate);
		_buttonNextFreeGift = new ButtonExtra(GameOverExtraButtons.NextFreeGift);
		_buttonToGo = new ButtonExtra(GameOverExtraButtons.ToGo);
		
		// The replay sprite's width serves as the width of every extra button when the pair is
		// placed symmetrically in Setup.
		_extraButtonWidth = _buttonReplay.sprite.width;
		
		// Each handler checks for null because an event with no subscribers is null, and invoking
		// it would throw.
		_buttonReplay.SignalRelease += (FButton button) => {
			if(ReplayPressed != null) ReplayPressed();
		};
		
		_buttonHome.SignalRelease += (FButton button) => {
			if(HomePressed != null) HomePressed();
		};
		
		// Starts the local drumroll sequence before the listeners hear about the press.
		_buttonFreeGift.SignalRelease += (FButton button) => {
			GiveFreeGift();
			
			if(FreeGiftPressed != null) FreeGiftPressed();
		};
		
		_buttonWatchVideo.SignalRelease += (FButton button) => {
			if(WatchVideoPressed != null) WatchVideoPressed();
		};
		
		_buttonUnlock.SignalRelease += (FButton button) => {
			_buttonUnlock.blink = false;
			
			if(UnlockPressed != null) UnlockPressed();
		};
		
		_buttonFacebook.SignalRelease += (FButton button) => {
			if(FacebookPressed != null) FacebookPressed();
		};
		
		_buttonRate.SignalRelease += (FButton button) => {
			if(RatePressed != null) RatePressed();
		};
		
		_buttonCharacters.SignalRelease += (FButton button) => {
			if(CharactersPressed != null) CharactersPressed();
		};
		
		_buttonLeaderboards.SignalRelease += (FButton button) => {
			if(LeaderboardsPressed != null) LeaderboardsPressed();
		};
		
		_buttonAchievements.SignalRelease += (FButton button) => {
			if(AchievementsPressed != null) AchievementsPressed();
		};
		
		_buttonShare.SignalRelease += (FButton button) => {
			if(SharePressed != null) SharePressed();
		};
		
		y = 25;
	}
	
	/// <summary>
	/// Clears every child and adds back only what this round needs, so gift buttons, diamonds and
	/// the click eater from an earlier round are dropped. The record text is chosen by priority:
	/// all-time, then daily, then session, otherwise the best score. A previous record of 0 counts
	/// as none, so a first game shows no record. Example: last 1200 against a previous all-time
	/// record of 1000 shows NEW_RECORD even if the daily record was also beaten.
	/// </summary>
	public void Setup(GameOverExtraButtons extraButtonType) {
		RemoveAllChildren();
		
		_activeButtonExtra = null;
		_giveExtraButtonExtraDelay = false;
		
		// Taking the to-go row out keeps it out of the label block's height when UpdatePositions
		// runs below.
		_labelSpacer.RemoveChild(_toGoSpacer);
		
		_toGoSpacer.RemoveAllChildren();
		_toGoType = ToGoTypes.None;
		
		AddChild(_background);
		
		AddChild(_gameOverSpacer);
		// Places the logo above the label block: half the block, plus half the logo, plus 5
		// spacings above the centre.
		_gameOverSpacer.y = _labelSpacer.height * 0.5f + _gameOverSpacer.height * 0.5f + Defines.GUI_SPACING * 5;
		
		AddChild(_middleSpacer);
		
		// "#,##0" adds group separators and keeps at least one digit, so 12345 becomes "12,345"
		// (the separator depends on culture) and 0 becomes "0".
		_scoreLabel.text = string.Empty + Stats.instance.scoreLast.ToString("#,##0");
		
		_recordLabel.color = Defines.TEXT_GAME_OVER_COLOR;
		_colorshiftRecordLabel = false;
		
		if(Stats.instance.scoreLast > Stats.instance.scoreRecordPrevious && Stats.instance.scoreRecordPrevious > 0) {
			_recordLabel.text = string.Format(TextManager.GetInstance().GetText("NEW_RECORD"));
			_recordLabel.alpha = 1;
			
			_colorshiftRecordLabel = true;
		} else if(Stats.instance.scoreLast > Stats.instance.scoreDailyRecordPrevious && Stats.instance.scoreDailyRecordPrevious > 0) {
			_recordLabel.text = string.Format(TextManager.GetInstance().GetText("DAILY_RECORD"));
			_recordLabel.alpha = 1;
			
			_colorshiftRecordLabel = true;
		} else if(Stats.instance.scoreLast > Stats.instance.scoreSessionRecordPrevious && Stats.instance.scoreSessionRecordPrevious > 0) {
			_recordLabel.text = string.Format(TextManager.GetInstance().GetText("SESSION_RECORD"));
			_recordLabel.alpha = 1;
			
			_colorshiftRecordLabel = true;
		} else {
			_recordLabel.text = string.Format(TextManager.GetInstance().GetText("BEST_SCORE"), Stats.instance.scoreRecord.ToString("#,##0"));
			_recordLabel.alpha = 0.7f;
			
			_colorshiftRecordLabel = false;
		}
		
		
		// Only FreeGift, WatchVideo and Unlock ask for the longer pause before replay. FreeGift
		// marks the current gift as offered, NextFreeGift reports that the time was shown, and
		// ToGo records the balance at display time. A value not listed here leaves no extra
		// button.
		switch(extraButtonType) {
		case GameOverExtraButtons.FreeGift:
			_activeButtonExtra = _buttonFreeGift;
			_giveExtraButtonExtraDelay = true;
			FreeGiftManager.instance.currentGiftHasBeenOffered = true;
			
			break;
		case GameOverExtraButtons.WatchVideo:
			_activeButtonExtra = _buttonWatchVideo;
			_giveExtraButtonExtraDelay = true;
			
			break;
		case GameOverExtraButtons.Unlock:
			_activeButtonExtra = _buttonUnlock;
			_giveExtraButtonExtraDelay = true;
			
			break;
		case GameOverExtraButtons.Facebook:
			_activeButtonExtra = _buttonFacebook;
			break;
		case GameOverExtraButtons.Rate:
			_activeButtonExtra = _buttonRate;
			break;
		case GameOverExtraButtons.NextFreeGift:
			_activeButtonExtra = _buttonNextFreeGift;
			FreeGiftManager.instance.TimeDisplayed();
			break;
		case GameOverExtraButtons.ToGo:
			_activeButtonExtra = _buttonToGo;
			Stats.instance.lastToGoDisplayedAt = Stats.instance.diamondsBalance;
			
			break;
		}
		
		if(_activeButtonExtra != null) {
			_activeButtonExtra.scale = 1;
			AddChild(_activeButtonExtra);
			AddChild(_buttonReplay);
			
			// The pair sits symmetrically at ±(half a button plus 4 spacings). Its y is midway
			// between the bottom of the label block and the bottom of the screen: with a block
			// height of 200 and halfHeight 500, that is -100 - (500 - 100) / 2 = -300.
			_activeButtonExtra.x = -_extraButtonWidth * 0.5f - Defines.GUI_SPACING * 4;
			_activeButtonExtra.y = -_labelSpacer.height * 0.5f - (Futile.screen.halfHeight - _labelSpacer.height * 0.5f) * 0.5f;
			
			_buttonReplay.x = _extraButtonWidth * 0.5f + Defines.GUI_SPACING * 4;
			_buttonReplay.y = -_labelSpacer.height * 0.5f - (Futile.screen.halfHeight - _labelSpacer.height * 0.5f) * 0.5f;
		} else {
			AddChild(_buttonReplay);
			_buttonReplay.x = 0;
			_buttonReplay.y = -_labelSpacer.height * 0.5f - (Futile.screen.halfHeight - _labelSpacer.height * 0.5f) * 0.5f;
		}
		
		_labelSpacer.UpdatePositions();
		_background.height = _labelSpacer.height;
		
		// Labels are parked a screen width to the left or right and buttons are set to scale 0;
		// Open's tweens then move them into place.
		_scoreTextLabel.x = -Futile.screen.width;
		_scoreLabel.x = Futile.screen.width;
		_recordLabel.x = -Futile.screen.width;
		_toGoSpacer.x = Futile.screen.width;
		
		_buttonReplay.scale = 0;
		
		if(_activeButtonExtra != null) {
			_activeButtonExtra.scale = 0;
		}
		
		_smallButtonsSpacer.x = Futile.screen.width;
		
		_sharing = false;
		_sharingProgress = 0;
		
		_unlocking = false;
	}
	
	/// <summary>
	/// Staggers the tweens with a running delay. The logo drops at 0.3 s, the three labels follow
	/// at 0.8, 0.9 and 1.0 s, and the to-go row (if any), the small buttons, the extra button and
	/// replay come 0.1 s apart after that. The background fades on its own clock from 0.7 s to 1.0
	/// s. It relies on the positions Setup parked.
	/// </summary>
	public void Open() {
		float delay = 0.3f;
		
		// The logo is lifted one screen height and then tweened back down to the position Setup
		// gave it.
		_gameOverSpacer.y += Futile.screen.height;
		Go.to(_gameOverSpacer, 0.5f, new TweenConfig().setDelay(delay).floatProp("y", _gameOverSpacer.y - Futile.screen.height).setEaseType(EaseType.BackOut));
		delay += 0.5f;
		
		Go.to(_scoreTextLabel, 0.5f, new TweenConfig().setDelay(delay).floatProp("x", 0).setEaseType(EaseType.BackOut));
		delay += 0.1f;
		
		Go.to(_scoreLabel, 0.5f, new TweenConfig().setDelay(delay).floatProp("x", 0).setEaseType(EaseType.BackOut));
		delay += 0.1f;
		
		Go.to(_recordLabel, 0.5f, new TweenConfig().setDelay(delay).floatProp("x", 0).setEaseType(EaseType.BackOut));
		delay += 0.1f;
		
		if(_toGoType != ToGoTypes.None) {
			Go.to(_toGoSpacer, 0.5f, new TweenConfig().setDelay(delay).floatProp("x", 0).setEaseType(EaseType.BackOut));
			delay += 0.1f;
		}
		
		Go.to(_smallButtonsSpacer, 0.5f, new TweenConfig().setDelay(delay).floatProp("x", 0).setEaseType(EaseType.BackOut));
		delay += 0.1f;
		
		if(_activeButtonExtra != null) {
			Go.to(_activeButtonExtra, 0.3f, new TweenConfig().setDelay(delay).floatProp("scale", 1).setEaseType(EaseType.BackOut));
			delay += _giveExtraButtonExtraDelay? 0.5f : 0.1f;
		}
		
		Go.to(_buttonReplay, 0.3f, new TweenConfig().setDelay(delay).floatProp("scale", 1).setEaseType(EaseType.BackOut));
		delay += 0.1f;
		
		_background.alpha = 0;
		Go.to(_background, 0.3f, new TweenConfig().setDelay(0.7f).floatProp("alpha", _backgroundAlpha).setEaseType(EaseType.Linear));
		
		_state = GameOverMenuStates.Opening;
		_progress = 0;
	}
	
	public void PrepForSharing() {
		// Update reads this to shrink the buttons and the background toward the sharing layout.
		_sharing = true;
	}
	
	public void EndSharing() {
		_sharing = false;
	}
	
	public void PrepForUnlocking() {
		// While set, Update keeps the share button still.
		_unlocking = true;
	}
	
	public void EndUnlocking() {
		_unlocking = false;
	}
	
	/// <summary>
	/// Needs a non-null _activeButtonExtra, because it reads its position. This only enters the
	/// FreeGift state; the diamonds are added in Update once _progress reaches 1.
	/// </summary>
	public void GiveFreeGift() {
		if(_buttonClickEater == null) {
			_buttonClickEater = new FButton("Blank");
			_buttonClickEater.alpha = 0;
			_buttonClickEater.sprite.width = Futile.screen.width * 2;
			_buttonClickEater.sprite.height = Futile.screen.height * 2;
		}
		
		AddChild(_buttonClickEater);
		
		_activeButtonExtraX = _activeButtonExtra.x;
		_activeButtonExtraY = _activeButtonExtra.y;
		
		SoundPlayer.instance.PlaySound("Drumroll");
		
		_state = GameOverMenuStates.FreeGift;
		_progress = 0;
	}
	
	public void UpdateToGoText() {
		// Shows the diamond balance over DIAMONDS_PER_CHARACTER, for example "7/" followed by that
		// constant.
		_buttonToGo.UpdateText(string.Empty + Stats.instance.diamondsBalance + "/" + Defines.DIAMONDS_PER_CHARACTER);
	}
	
	/// <summary>
	/// Pays out at once, with no drumroll. It swaps the extra button for the gift button at the
	/// same spot, showing "+amount", saves the stats and flags the unlock button once the balance
	/// reaches the per-character cost. It needs a non-null _activeButtonExtra.
	/// </summary>
	public void GiveVideoGift() {
		_activeButtonExtraX = _activeButtonExtra.x;
		_activeButtonExtraY = _activeButtonExtra.y;
		
		int giftAmount = Defines.DIAMONDS_PER_VIDEO;
		Stats.instance.diamondsBalance += giftAmount;
		Stats.instance.Save();
		
		_activeButtonExtra.RemoveFromContainer();
		_activeButtonExtra = _buttonGift;
		_buttonGift.x = _activeButtonExtraX;
		_buttonGift.y = _activeButtonExtraY;
		_buttonGift.scale = 1;
		_buttonGift.UpdateText("+" + giftAmount);
		AddChild(_buttonGift);
		
		SoundPlayer.instance.PlaySound("Pop");
		SoundPlayer.instance.PlaySound("Collect");
		
		SpawnDiamonds();
		SwingGameMain.instance.Flash();
		
		Stats.instance.lastToGoDisplayedAt = Stats.instance.diamondsBalance;
		
		if(Stats.instance.diamondsBalance >= Defines.DIAMONDS_PER_CHARACTER) {
			Stats.instance.unlockButtonNeeded = true;
		}
	}
	
	public void RemoveExtraButton() {
		// The reference is cleared at once so that Update and the sharing code stop touching the
		// shrinking button; replay slides to the centre.
		Go.to(_activeButtonExtra, 0.3f, new TweenConfig().floatProp("scale", 0).removeWhenComplete());
		_activeButtonExtra = null;
		
		Go.to(_buttonReplay, 0.3f, new TweenConfig().floatProp("x", 0).setEaseType(EaseType.BackInOut));
	}
	
	private void ShakeExtraButton() {
		if(_activeButtonExtra != null) {
			// Jitters around the stored resting point rather than the current position, so the
			// offsets do not build up from frame to frame.
			_activeButtonExtra.x = _activeButtonExtraX + NMRandom.Range(-2, 2);
			_activeButtonExtra.y = _activeButtonExtraY + NMRandom.Range(-2, 2);
		}
	}
	
	private void SpawnDiamonds() {
		// All 30 diamonds start at the extra button's resting point and are placed behind it. The
		// first 15 take an angle in [0, π), where the sine is not negative, and the rest take any
		// angle; their vertical speed is scaled by 1.25.
		for(int i=0; i<30; i++) {
			GravitySprite diamondsSprite = new GravitySprite("Diamond");
			diamondsSprite.x = _activeButtonExtraX;
			diamondsSprite.y = _activeButtonExtraY;
			float dir = NMRandom.Float(Mathf.PI * 2);
			if(i < 15) dir = NMRandom.Float(Mathf.PI); //Only explode upwards to begin with
			float launchSpeed = NMRandom.Range(100, 400);
			diamondsSprite.Move(Mathf.Cos(dir) * launchSpeed, Mathf.Sin(dir) * launchSpeed * 1.25f, NMRandom.Range(-100, 100), NMRandom.Range(0, 0.1f));
			AddChild(diamondsSprite);
			diamondsSprite.MoveBehindOtherNode(_activeButtonExtra);
		}
	}
	
	private void AskToEnableReminders() {
	}
	
	/// <summary>
	/// time is the elapsed time since the last frame. The state branches run first, and the wobble,
	/// pulse and sharing animations run every frame whatever the state.
	/// </summary>
	public void Update(float time) {
		if(_state == GameOverMenuStates.Opening) {
			_progress += time;
			
			// An exact float comparison; it holds once the fade tween has landed on
			// _backgroundAlpha and at least 1 s has passed.
			if(_background.alpha == _backgroundAlpha && _progress >= 1) {
				_state = GameOverMenuStates.Open;
				if(GameOverMenuOpened != null) GameOverMenuOpened();
			}
		} else if(_state == GameOverMenuStates.Closing) {
			_progress += time;
			
			if(_background.alpha == 0 && _progress >= 1) {
				_state = GameOverMenuStates.Closed;
				if(GameOverMenuClosed != null) GameOverMenuClosed();
			}
		} else if(_state == GameOverMenuStates.FreeGift) {
			// At a rate of 0.7 the drumroll lasts about 1.43 s. The scale dips from 1 to 0.8 over
			// the first half, then rises to 1.2; at _progress 0.75 the rise is at t = 0.5.
			_progress += 0.7f * time;
			
			if(_progress < 1) {
				ShakeExtraButton();
				
				if(_progress < 0.5f) {
					_activeButtonExtra.scale = NMMath.Lerp_ease(1, 0.8f, _progress * 2, EaseMethods.easeMethodOutSine);
				} else {
					_activeButtonExtra.scale = NMMath.Lerp_ease(0.8f, 1.2f, (_progress - 0.5f) * 2, EaseMethods.easeMethodInQuart);
				}
			} else {
				// Reached only on the frame where _progress reaches 1, just before the payout, so
				// the swap happens at the resting point.
				_activeButtonExtra.x = _activeButtonExtraX;
				_activeButtonExtra.y = _activeButtonExtraY;
			}
			
			// Mirrors GiveVideoGift, but takes the amount from FreeGiftManager. The gift button
			// starts at 1.2, matching the swollen button, and tweens to 1. The click eater is
			// removed and the state returns to Open.
			if(_progress >= 1) {
				int giftAmount = FreeGiftManager.instance.GetGiftAmount();
				Stats.instance.diamondsBalance += giftAmount;
				Stats.instance.Save();
				
				FreeGiftManager.instance.GiftOpened();
				
				Stats.instance.lastToGoDisplayedAt = Stats.instance.diamondsBalance;
				
				if(Stats.instance.diamondsBalance >= Defines.DIAMONDS_PER_CHARACTER) {
					Stats.instance.unlockButtonNeeded = true;
				}
				
				_activeButtonExtra.RemoveFromContainer();
				_activeButtonExtra = _buttonGift;
				_buttonGift.x = _activeButtonExtraX;
				_buttonGift.y = _activeButtonExtraY;
				_buttonGift.scale = 1.2f;
				_buttonGift.UpdateText("+" + giftAmount);
				AddChild(_buttonGift);
				
				SoundPlayer.instance.PlaySound("Pop");
				SoundPlayer.instance.PlaySound("Collect");
				
				Go.to(_buttonGift, 0.5f,
					new TweenConfig()
					.setDelay(0)
					.floatProp("scale", 1)
					.setEaseType(EaseType.SineOut));
				
				SpawnDiamonds();
				SwingGameMain.instance.Flash();
				
				_buttonClickEater.RemoveFromContainer();
				
				// The reminder prompt is considered only on exactly the third claimed gift, and
				// only while reminders are off.
				if(FreeGiftManager.instance.nrOfGiftsClaimed == 3 && !Settings.instance.remindersOn) {
					AskToEnableReminders();
				}
				
				_state = GameOverMenuStates.Open;
				_progress = 0;
			}
		}
		
		// The counter grows 3 per second. (int)counter % 6 > 3 holds only for integer parts 4 and
		// 5 of each 6-unit cycle, so the button wobbles for 2/3 s out of every 2 s, with a sine
		// period of 1/3 s and an amplitude of 4.
		_buttonShareProgress += 3 * time;
		
		if((int)_buttonShareProgress % 6 > 3 && _unlocking == false) {
			_buttonShare.rotation = Mathf.Sin(_buttonShareProgress * Mathf.PI * 2) * 4;
		} else {
			_buttonShare.rotation = 0;
		}
		
		if(_activeButtonExtra != null) {
			_activeButtonExtra.Update(time);
		}
		
		switch(_toGoType) {
		case ToGoTypes.TimeUntilNextFreeGift:
			_toGoLabel.text = string.Format(TextManager.GetInstance().GetText("TIME_UNTIL_FREE_GIFT"), FreeGiftManager.instance.GetTimeUntilNextGift());
			_toGoSpacer.UpdatePositions();
			break;
		}
		
		// The sine runs from -1 to 1, and Color.Lerp clamps t, so the colour rests on the base
		// colour for half of each cycle (about 1.26 s). The scale swings between 0.675 and 0.725.
		if(_colorshiftRecordLabel) {
			_colorShiftProgress += time * 5;
			_recordLabel.color = Color.Lerp(Defines.TEXT_GAME_OVER_COLOR, Defines.TEXT_GAME_OVER_HIGHLIGHT_COLOR, Mathf.Sin(_colorShiftProgress));
			
			_recordLabel.scale = 0.7f + Mathf.Sin(_colorShiftProgress) * 0.025f;
		}
		
		// Progress rises 3 per second and reaches 1 in 1/3 s. The buttons shrink at 1.5 times that
		// rate and hit 0 at progress 2/3. Extra and replay are only ever shrunk, so buttons still
		// tweening in are not enlarged. The background moves up by half the height it loses, so
		// its top edge stays at the label block's top.
		if(_sharing) {
			_sharingProgress += time * 3;
			_sharingProgress = Mathf.Clamp01(_sharingProgress);
			
			float buttonScale = NMMath.Lerp_clamp_ease(1, 0, _sharingProgress * 1.5f, EaseMethods.easeMethodLinear);
			
			if(_activeButtonExtra != null && _activeButtonExtra.scale > buttonScale) {
				_activeButtonExtra.scale = buttonScale;
			}
			
			if(_buttonReplay.scale > buttonScale) {
				_buttonReplay.scale = buttonScale;
			}
			
			_buttonHome.scale = buttonScale;
			_buttonCharacters.scale = buttonScale;
			_buttonShare.scale = buttonScale;
			_buttonLeaderboards.scale = buttonScale;
			_buttonAchievements.scale = buttonScale;
			
			_background.height = NMMath.Lerp(_labelSpacer.height, _backgroundShareHeight, _sharingProgress);
			_background.y = NMMath.Lerp(0, (_labelSpacer.height - _backgroundShareHeight) * 0.5f, _sharingProgress);
		} else if(_sharingProgress > 0) {
			_sharingProgress -= time * 3;
			_sharingProgress = Mathf.Clamp01(_sharingProgress);
			
			if(_activeButtonExtra != null) {
				_activeButtonExtra.scale = NMMath.Lerp_clamp_ease(1, 0, _sharingProgress * 0.8f, EaseMethods.easeMethodInOutBack);
			}
			
			_buttonReplay.scale = NMMath.Lerp_clamp_ease(1, 0, _sharingProgress * 0.8f, EaseMethods.easeMethodInOutBack);
			_buttonHome.scale = _buttonReplay.scale;
			_buttonCharacters.scale = _buttonReplay.scale;
			_buttonShare.scale = _buttonReplay.scale;
			_buttonLeaderboards.scale = _buttonReplay.scale;
			_buttonAchievements.scale = _buttonReplay.scale;
			
			_background.height = NMMath.Lerp(_labelSpacer.height, _backgroundShareHeight, _sharingProgress);
			_background.y = NMMath.Lerp(0, (_labelSpacer.height - _backgroundShareHeight) * 0.5f, _sharingProgress);
		}
	}
	
	public GameOverMenuStates state {
		// Lets callers poll for Open or Closed instead of subscribing to the events.
		get { return _state; }
	}
	
	public delegate void GameOverMenuEventHandler();
}
