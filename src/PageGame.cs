/*
 * Runs the game screen as a state machine. The page moves from the idle menu through a fade-in
 * start, play, a short ending pause and the game-over menu, then on to a replay, sharing, or a
 * fade back to the menu. The constructor binds each event-and-state pair to a handler. Menu
 * buttons and the per-frame checks in HandleUpdate raise those events, and each handler sets the
 * next state and resets the shared _progress timer. One _dialog slot is shared by all dialogs:
 * while it is filled, most buttons are ignored and the game stops updating. The score and diamond
 * labels count toward the values kept in the stats singleton.
 */
using UnityEngine;
using System;


public class PageGame : Page, FCapturedTouchableInterface, FSingleTouchableInterface
{

    /// <summary>
    /// Plain int constants passed straight to the StateMachine, with nrOfStates given as its state
    /// count.
    /// </summary>
    private class GamePageStates
    {
        public const int Idle = 0;
        public const int Starting = 1;
        public const int Playing = 2;
        public const int GameOver = 4;
        public const int Ending = 5;
        public const int GoHome = 6;
        public const int Sharing = 7;
        public const int nrOfStates = 8;
    }

    /// <summary>
    /// Event ids for the StateMachine; nrOfEvents is passed as its event count.
    /// </summary>
    private class GamePageEvents
    {
        public const int Touch = 0;
        public const int Done = 1;
        public const int Game_Over = 2;
        public const int Share = 3;
        public const int Replay = 4;
        public const int Home = 5;
        public const int nrOfEvents = 6;
    }

    /// <summary>
    /// File name handed to SocialManager.Share in StartSharing for the screenshot it makes.
    /// </summary>
    public const string screenshotName = "swing.png";


    //--------VARIABLES--------------
    private StateMachine _stateMachine;
    /// <summary>
    /// Timer for the current transition, reset to 0 on every state change. Starting and GoHome add
    /// 2 per second, so they finish in half a second; Ending adds 1 per second.
    /// </summary>
    private float _progress;

    private Background _background;
    private Game _game;
    /// <summary>
    /// Holds the one open dialog. While it is non-null, other dialogs and the replay, home and
    /// video buttons are ignored, and _game.Update is skipped. Only HandleDialogClosed sets it back
    /// to null.
    /// </summary>
    private Dialog _dialog;
    /// <summary>
    /// Black sprite faded in on the transition stage to hide the scene swap when a game starts or
    /// the page returns home.
    /// </summary>
    private FSprite _cover;

    private Menu _menu;
    private GameOverMenu _gameOverMenu;


    // Touchables
    private bool _touched = false;
    private Vector2 _touchPos;


    private bool _showGameResult = false;

    // GUI
    private FLabel _labelScore;
    /// <summary>
    /// Score currently shown in the label; it climbs by one per frame toward Stats.scoreGame while
    /// playing.
    /// </summary>
    private int _displayedScore;
    
    private FSpacer _diamondsSpacer;
    private FLabel _labelDiamonds;
    /// <summary>
    /// Balance shown in the diamond label; HandleUpdate steps it toward the stored balance.
    /// </summary>
    private int _displayedDiamondBalance;

    /// <summary>
    /// Drives a short score pulse. Progress goes from 0 to 1 at 5 per second, so a pulse lasts 0.2
    /// s.
    /// </summary>
    private bool _bumpingScore = false;
    private float _bumpProgress = 0f;



    //--------PUBLIC FUNCTIONS-------
    public PageGame() : base(PageTypes.GamePage)
    {
        // Done is registered for four states (Starting, Ending, Sharing, GoHome), so the handler
        // it reaches depends on the current state. Handlers set the following state themselves.
        _stateMachine = new StateMachine(GamePageStates.nrOfStates, GamePageEvents.nrOfEvents);
        _stateMachine.AddEventHandler(GamePageEvents.Touch, GamePageStates.Idle, StartFromIdle);
        _stateMachine.AddEventHandler(GamePageEvents.Done, GamePageStates.Starting, BeginPlaying);
        _stateMachine.AddEventHandler(GamePageEvents.Game_Over, GamePageStates.Playing, EndRound);
        _stateMachine.AddEventHandler(GamePageEvents.Replay, GamePageStates.GameOver, Replay);
        _stateMachine.AddEventHandler(GamePageEvents.Home, GamePageStates.GameOver, StartGoingHome);
        _stateMachine.AddEventHandler(GamePageEvents.Done, GamePageStates.Ending, ShowGameOverMenu);
        _stateMachine.AddEventHandler(GamePageEvents.Share, GamePageStates.GameOver, StartSharing);
        _stateMachine.AddEventHandler(GamePageEvents.Done, GamePageStates.Sharing, EndSharing);
        _stateMachine.AddEventHandler(GamePageEvents.Done, GamePageStates.GoHome, FinishGoingHome);


        // Background
        _background = new Background();
        AddChild(_background);

        // Game
        _game = new Game();
        AddChild(_game);
        
        // GUI
        _labelScore = new FLabel("Font_Score", "0");
        _labelScore.color = RXColor.GetColorFromHex(0x493432);
        _labelScore.x = 0f;
        // Labels are centred on their position, so subtracting half the text height keeps the
        // label's top edge 6 spacing units below the top of the screen.
        _labelScore.y = Futile.screen.halfHeight - _labelScore.textRect.height * 0.5f - Defines.GUI_SPACING * 6f;
        AddChild(_labelScore);
        
        _diamondsSpacer = new FSpacer(FSpacerType.Horizontal, false);
        _diamondsSpacer.spacing = 2f;
        FSprite diamondSprite = new FSprite("Diamond");
        diamondSprite.y = 2f;
		diamondSprite.scale = 0.7f;
        _diamondsSpacer.AddChild(diamondSprite);
        // "#,##0" adds group separators, so 12345 is shown as "12,345".
        _labelDiamonds = new FLabel("Font", "" + Stats.instance.diamondsBalance.ToString("#,##0"));
        _displayedDiamondBalance = Stats.instance.diamondsBalance;
        _labelDiamonds.color = RXColor.GetColorFromHex(0x493432);
        _diamondsSpacer.AddChild(_labelDiamonds);
        _diamondsSpacer.alpha = 0f;
        // The layout is computed before width and height are read further down for positioning.
        _diamondsSpacer.UpdatePositions();
        SwingGameMain.stageGui.AddChild(_diamondsSpacer);
        // The counter starts invisible and fades in over 0.3 s after a 1 s delay.
        Go.to(_diamondsSpacer, 0.3f, new TweenConfig().setDelay(1f).floatProp("alpha", 1f, false));
        // Anchors the counter's right edge two spacing units in from the right of the screen,
        // since the spacer is centred on x.
        _diamondsSpacer.x = Futile.screen.halfWidth - _diamondsSpacer.width * 0.5f - Defines.GUI_SPACING * 2f;
        _diamondsSpacer.y = Futile.screen.halfHeight - _diamondsSpacer.height * 0.5f - Defines.GUI_SPACING * 2f;
        
        _cover = new FSprite("Blank");
        _cover.color = Color.black;
        // Made 10% larger than the screen so no edge shows.
        _cover.width = Futile.screen.width * 1.1f;
        _cover.height = Futile.screen.height * 1.1f;

        // The first EndRound of this page copies this 0 into scorePrevious.
        Stats.instance.scoreLast = 0;

        CreateMenu();
        CreateGameOverMenu();
        
        // Hide game
        SwingGameMain.stageGame.alpha = 0f;
        
        // A completed rewarded video grants the video gift through the game-over menu.
        AdsManager.instance.IncentivizedAdSucces += delegate ()
        {
            _gameOverMenu.GiveVideoGift();
        };
        AdsManager.instance.IncentivizedAdFailed +=
        	delegate () {
        	};

        // Shows the cross-promotion when the page is built; StartFromIdle turns its ad off once
        // play begins.
        TelbetorCrossSell.Show();
    }

    /// <summary>
    /// Builds the idle menu and subscribes to its buttons. Dialog buttons only act when no dialog
    /// is open.
    /// </summary>
    private void CreateMenu()
    {
        _menu = new Menu();
        _menu.Setup();

        _menu.CharactersPressed += delegate ()
        {
            if (_dialog == null)
            {
                // Blocks the rating prompt and removes the banner; HandleDialogClosed restores
                // both.
                PrepDialogOpen();

                _dialog = new DialogCharacters();
                _dialog.Show(DialogAnimations.GrowShrinkAlpha);
                SwingGameMain.stageGui.AddChild(_dialog);

                // HandleDialogClosed removes this subscription and clears the slot when the dialog
                // closes.
                _dialog.DialogClosed += HandleDialogClosed;
            }
        };

        _menu.SettingsPressed += delegate (float time)
        {
            if (_dialog == null)
            {
                PrepDialogOpen();
                time = 0;
                _dialog = new DialogSettings(time >= 15f);
                _dialog.Show(DialogAnimations.GrowShrinkAlpha);
                SwingGameMain.stageGui.AddChild(_dialog);

                _dialog.DialogClosed += HandleDialogClosed;
            }
        };

        _menu.PlayPressed += delegate ()
        {
            // Play only works from Idle with no dialog open; the Touch event leads to
            // StartFromIdle.
            if (_stateMachine.state == GamePageStates.Idle && _dialog == null)
            {
                _stateMachine.HandleEvent(GamePageEvents.Touch);
            }
        };

        _menu.RatePressed += delegate ()
        {
            RateGame();
        };

        _menu.LikePressed += delegate ()
        {
            SwingGameMain.instance.OpenFacebookPageTelbetor();
        };
    }

    /// <summary>
    /// Builds the game-over menu and subscribes to its buttons. UnlockPressed is subscribed
    /// separately in ShowGameOverMenu.
    /// </summary>
    private void CreateGameOverMenu()
    {
        _gameOverMenu = new GameOverMenu();

        _gameOverMenu.GameOverMenuClosed += delegate ()
        {
            _gameOverMenu.RemoveFromContainer();
        };

        _gameOverMenu.ReplayPressed +=
        delegate ()
        {
            if (_dialog == null)
            {
                // Replay is registered only for the GameOver state and leads to StartNewGame.
                _stateMachine.HandleEvent(GamePageEvents.Replay);
            }
        };

        _gameOverMenu.WatchVideoPressed +=
        delegate ()
        {
            if (_dialog == null)
            {
                // The reward itself arrives through the IncentivizedAdSucces handler added in the
                // constructor.
                AdsManager.instance.ShowIncentivizedAd();
            }
        };

        _gameOverMenu.HomePressed += delegate ()
        {
            if (_dialog == null)
            {
                _stateMachine.HandleEvent(GamePageEvents.Home);
            }
        };

        _gameOverMenu.CharactersPressed += delegate ()
        {
            if (_dialog == null)
            {
                PrepDialogOpen();

                _dialog = new DialogCharacters();
                _dialog.Show(DialogAnimations.GrowShrinkAlpha);
                SwingGameMain.stageGui.AddChild(_dialog);

                _dialog.DialogClosed += HandleDialogClosed;
            }
        };

        _gameOverMenu.FacebookPressed += delegate ()
        {
            SwingGameMain.instance.OpenFacebookPageTelbetor();
        };

        _gameOverMenu.RatePressed +=
        delegate ()
        {
            RateGame();
        };

        _gameOverMenu.LeaderboardsPressed += delegate ()
        {
            ScoresAndAchievementsManager.instance.ShowLeaderboard(Leaderboards.Best_Score);
        };

        _gameOverMenu.AchievementsPressed += delegate ()
        {
            // When connected, the platform achievements screen opens whether or not a dialog is
            // open. The local dialog is the fallback and only opens when the slot is free.
            if (ScoresAndAchievementsManager.instance.connected)
            {
                ScoresAndAchievementsManager.instance.ShowAchievements();
            }
            else if (_dialog == null)
            {
                PrepDialogOpen();

                _dialog = new DialogAchievements();
                _dialog.Show(DialogAnimations.GrowShrinkAlpha);
                SwingGameMain.stageGui.AddChild(_dialog);

                _dialog.DialogClosed += HandleDialogClosed;
            }
        };

        _gameOverMenu.SharePressed += delegate () {
            if (_dialog == null)
            {
                // Without a login this press only starts the login; the Share event is not raised.
                if (SocialManager.instance.IsLoggedIn())
                {
                    Debug.Log("###");
                    _stateMachine.HandleEvent(GamePageEvents.Share);
                }
                else
                {
                    Debug.Log("!!!");
                    SocialManager.instance.LogIn();
                }
            }
        };
    }

    /// <summary>
    /// Opens the unlock dialog and pays for a character up front. The balance is clamped at zero:
    /// with a cost of 100 and a balance of 130, it becomes 30. Also called from HandleDialogClosed
    /// after the upsell dialog.
    /// </summary>
    public void GameOverMenuUnlockPressed()
    {
        if (_dialog == null)
        {
            PrepDialogOpen();

            _gameOverMenu.PrepForUnlocking();
            _dialog = new DialogUnlock();
            _dialog.Show(DialogAnimations.SlideUp);
            SwingGameMain.stageGui.AddChild(_dialog);

            _dialog.DialogClosed += HandleDialogClosed;

            Stats.instance.diamondsBalance -= Defines.DIAMONDS_PER_CHARACTER;
            if (Stats.instance.diamondsBalance < 0)
            {
                Stats.instance.diamondsBalance = 0;
            }
            // Resets the "to go" baseline and the ignored-button count, so the tens comparison and
            // the upsell countdown start from this purchase.
            Stats.instance.lastToGoDisplayedAt = Stats.instance.diamondsBalance;
            Stats.instance.ignoredUnlockButtons = 0;
            Stats.instance.Save();
        }
    }

    /// <summary>
    /// Opens the store page for rating through Application.OpenURL.
    /// </summary>
    private void RateGame()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.telbetor.swing");
    }

    /// <summary>
    /// Picks the single extra button for the game-over menu. Checks run in order and later matches
    /// overwrite earlier ones, so the order sets the priority. It also consumes and saves stat
    /// flags.
    /// </summary>
    private GameOverExtraButtons DetermineExtraButtonType()
    {
        GameOverExtraButtons extraButtonType = GameOverExtraButtons.None;

        // Refreshes the gift manager before its timer and state are read below.
        FreeGiftManager.instance.Update();


        // "To go" only applies while the balance is between 1 and one below the cost and some
        // unlockable characters are still locked.
        if (Stats.instance.diamondsBalance > 0 && Stats.instance.diamondsBalance < Defines.DIAMONDS_PER_CHARACTER && CharacterData.instance.CountUnlockedCharacters() < CharacterData.instance.CountUnlockableCharacters())
        {
            // Multiplying by 0.1 and truncating gives the tens count. For example, a baseline of
            // 37 gives 3 and a balance of 52 gives 5; since 3 < 5, ToGo is chosen. A drop in the
            // tens count never triggers it.
            int oldToGo = (int)(Stats.instance.lastToGoDisplayedAt * 0.1f);
            int newToGo = (int)(Stats.instance.diamondsBalance * 0.1f);

            if (oldToGo != newToGo)
            {
                if (oldToGo < newToGo)
                {
                    _gameOverMenu.UpdateToGoText();
                    extraButtonType = GameOverExtraButtons.ToGo;
                }
            }
        }

        // The gift timer, then an available video, overwrite any earlier choice.
        if (FreeGiftManager.instance.ShouldTimeBeDisplayed())
        {
            extraButtonType = GameOverExtraButtons.NextFreeGift;
        }

        if (AdsManager.instance.IncentivizedAdAvailable())
        {
            extraButtonType = GameOverExtraButtons.WatchVideo;
        }

        // A ready gift replaces everything so far once a record exists. When a video is available,
        // the gift wins only if it hasn't been offered yet; otherwise the video stays.
        if (FreeGiftManager.instance.state == FreeGiftStates.ReadyForOpening && Stats.instance.scoreRecord > 0)
        {
            if (extraButtonType == GameOverExtraButtons.WatchVideo)
            {
                if (FreeGiftManager.instance.currentGiftHasBeenOffered == false)
                {
                    extraButtonType = GameOverExtraButtons.FreeGift;
                }
            }
            else
            {
                extraButtonType = GameOverExtraButtons.FreeGift;
            }
        }

        // Unlock as the fallback when nothing else was chosen and a character is affordable.
        if (extraButtonType == GameOverExtraButtons.None && Stats.instance.diamondsBalance >= Defines.DIAMONDS_PER_CHARACTER && CharacterData.instance.CountCharactersLeftToUnlock() > 0)
        {
            extraButtonType = GameOverExtraButtons.Unlock;
        }

        // Unlock overrides every earlier choice when this game's diamonds made a character
        // affordable, or when the unlockButtonNeeded flag is set. For example, cost 100, balance
        // 110, collected 20: 90 < 100, so Unlock is chosen.
        if (Stats.instance.diamondsBalance >= Defines.DIAMONDS_PER_CHARACTER)
        {
            if ((Stats.instance.diamondsBalance - Stats.instance.diamondsCollectedGame) < Defines.DIAMONDS_PER_CHARACTER || Stats.instance.unlockButtonNeeded)
            {
                if (CharacterData.instance.CountCharactersLeftToUnlock() > 0)
                {
                    extraButtonType = GameOverExtraButtons.Unlock;
                }
            }
        }
        // The flag is consumed whether or not it was used.
        Stats.instance.unlockButtonNeeded = false;
        Stats.instance.Save();

        // gamesPlayed is already incremented in EndRound before this runs. So the first game gives
        // 1, and the 17th and 34th games set the flag.
        if (((Stats.instance.gamesPlayed) % 17) == 0)
        {
            Stats.instance.facebookButtonNeeded = true;
        }
        // Every 27th game sets the rate flag, unless the user declined to rate.
        if (((Stats.instance.gamesPlayed) % 27) == 0)
        {
            if (AdsManager.instance.UserDeclinedToRate() == false)
            {
                Stats.instance.rateButtonNeeded = true;
            }
        }

        // Pending flags only show when no other button was chosen; otherwise they stay set for a
        // later game over. Rate is checked last, so if both flags are pending, Rate is shown and
        // both are cleared.
        if (extraButtonType == GameOverExtraButtons.None)
        {
            if (Stats.instance.facebookButtonNeeded)
            {
                extraButtonType = GameOverExtraButtons.Facebook;
                Stats.instance.facebookButtonNeeded = false;
                Stats.instance.Save();
            }
            if (Stats.instance.rateButtonNeeded)
            {
                extraButtonType = GameOverExtraButtons.Rate;
                Stats.instance.rateButtonNeeded = false;
                Stats.instance.Save();
            }
        }

        return extraButtonType;
    }

    /// <summary>
    /// Resets to Idle with a fixed first background and puts the main menu on the GUI stage.
    /// </summary>
    public override void Start()
    {
        _stateMachine.state = GamePageStates.Idle;
        _progress = 0f;

        _background.Reset(0);



        SwingGameMain.stageGui.AddChild(_menu);

        base.Start();
    }

    public override void Begin()
    {
        base.Begin();
    }

    public override void Destroy()
    {
        base.Destroy();
    }

    public override void HandleAddedToStage()
    {
        // The page receives single touches only while it is on stage; HandleRemovedFromStage
        // unregisters it.
        Futile.touchManager.AddSingleTouchTarget(this);

        base.HandleAddedToStage();
    }

    public override void HandleRemovedFromStage()
    {
        Futile.touchManager.RemoveSingleTouchTarget(this);

        base.HandleRemovedFromStage();
    }

    private void PrepDialogOpen()
    {
		AdsManager.instance.uniRatePromptAllowed = false;
		AdsManager.instance.DestroyBanner();
    }

    /// <summary>
    /// Undoes PrepDialogOpen and runs follow-up work for the unlock and upsell dialogs.
    /// </summary>
    private void HandleDialogClosed(Dialog dialog)
    {
		AdsManager.instance.uniRatePromptAllowed = true;
		AdsManager.instance.CreateBanner();

        // UnlockPressed is re-subscribed on every game over in ShowGameOverMenu, which first drops the
        // previous subscription. Removing it here ends it once the unlock is done.
        if (dialog.dialogId.Equals("DialogUnlock"))
        {
            _gameOverMenu.EndUnlocking();
            _gameOverMenu.UnlockPressed -= GameOverMenuUnlockPressed;
            _gameOverMenu.RemoveExtraButton();
        }

        // If the upsell's Unlock button was pressed and a character is still affordable, the
        // unlock dialog opens right away.
        bool showUnlockAnyway = false;
        if (dialog.dialogId.Equals("DialogUnlockUpsell"))
        {
            if (dialog.lastPressedButtonData.Equals("Unlock"))
            {
                if (Stats.instance.diamondsBalance >= Defines.DIAMONDS_PER_CHARACTER && CharacterData.instance.CountCharactersLeftToUnlock() > 0)
                {
                    showUnlockAnyway = true;
                }
            }
        }
        // The slot must be cleared before GameOverMenuUnlockPressed runs below, because that
        // method does nothing while _dialog is set.
        _dialog.DialogClosed -= HandleDialogClosed;
        _dialog.RemoveFromContainer();
        _dialog = null;
        if (showUnlockAnyway)
        {
            GameOverMenuUnlockPressed();
        }
    }

    private void StartFromIdle()
    {
        TelbetorCrossSell.SetAllowAd(false);
        
        StartNewGame();
    }

    /// <summary>
    /// Runs when the Starting fade completes. It removes the cover and requests a rewarded ad so
    /// one may be ready at game over.
    /// </summary>
    private void BeginPlaying()
    {
        _cover.RemoveFromContainer();

        AdsManager.instance.uniRatePromptAllowed = false;
        if (!AdsManager.instance.bannersActive)
        {
            AdsManager.instance.CreateBanner();
        }
        AdsManager.instance.FetchIncentivizedAd();

        _stateMachine.state = GamePageStates.Playing;
        _progress = 0f;
    }

    /// <summary>
    /// Updates stats when the game reports game over. gamesPlayed is incremented here, before
    /// DetermineExtraButtonType reads it. The score moves from scoreGame to scoreLast, and the old
    /// scoreLast moves to scorePrevious.
    /// </summary>
    private void EndRound()
    {
        Stats.instance.gamesPlayed++;
        Stats.instance.nextIncentivizedAdCount--;
        Stats.instance.nextInterstitialAdCount--;
        Stats.instance.scorePrevious = Stats.instance.scoreLast;
        Stats.instance.scoreLast = Stats.instance.scoreGame;
        Stats.instance.UpdateAverage();
        Stats.instance.UpdateRecords();
        Stats.instance.Save();


        ScoresAndAchievementsManager.instance.ReportScore(Stats.instance.scoreLast, Leaderboards.Best_Score);

        SoundPlayer.instance.PauseMusic();

        CharInfo charInfo = CharacterData.instance.GetCharInfo(CharacterData.instance.GetActiveCharacter());
        // Keeps the active character's best score.
        charInfo.record = Mathf.Max(charInfo.record, Stats.instance.scoreGame);
        CharacterData.instance.Save();

        // Ending gives a one-second pause before Done opens the game-over menu.
        _stateMachine.state = GamePageStates.Ending;
        _progress = 0f;
    }

    private void ShowGameOverMenu()
    {
		LocalAchievements.instance.Check(false);

		bool interAdShown = false;

		// An interstitial is tried only after a positive session record and only when no rewarded
		// ad is available.
		if (Stats.instance.scoreSessionRecord > 0 && !AdsManager.instance.IncentivizedAdAvailable())
		{
			interAdShown = AdsManager.instance.ShowInterstitial();
		}

		AdsManager.instance.uniRatePromptAllowed = true;
		// Adds the menu only when it isn't already on stage, since it can still be attached from
		// an earlier round.
		if (_gameOverMenu.stage == null)
		{
			SwingGameMain.stageGui.AddChild(_gameOverMenu);
		}

		GameOverExtraButtons extraButtonType = DetermineExtraButtonType();

		if (extraButtonType == GameOverExtraButtons.Unlock)
		{
			// Counts unlock buttons shown; this count triggers the upsell below.
			Stats.instance.ignoredUnlockButtons++;
		}

		_gameOverMenu.Setup(extraButtonType);
		_gameOverMenu.Open();
		// Removing before adding leaves exactly one subscription across repeated game overs;
		// removing a handler that isn't subscribed does nothing.
		_gameOverMenu.UnlockPressed -= GameOverMenuUnlockPressed;
		_gameOverMenu.UnlockPressed += GameOverMenuUnlockPressed;

		if (interAdShown == false)
		{
			// The rating event is logged only when no interstitial appeared and the Rate button
			// isn't already shown.
			if (extraButtonType != GameOverExtraButtons.Rate)
			{
				AdsManager.instance.LogUniRateEvent();
			}
		}

		if (Settings.instance.randomizeCharacter)
		{
			CharacterData.instance.RandomizeCharacter();
		}

		// Threshold is the unlocked count plus one, capped at 4. With 1 unlocked it is 2; with 5
		// unlocked it is 4.
		int ignoredUnlocksBeforeUpsell = Mathf.Min(CharacterData.instance.CountUnlockedCharacters() + 1, 4);

		if (_dialog == null)
		{
			if (extraButtonType == GameOverExtraButtons.Unlock)
			{
				if (Stats.instance.diamondsBalance >= Defines.DIAMONDS_PER_CHARACTER && CharacterData.instance.CountCharactersLeftToUnlock() > 0)
				{
					if (Stats.instance.ignoredUnlockButtons >= ignoredUnlocksBeforeUpsell)
					{
						PrepDialogOpen();

						_dialog = new DialogUnlockUpsell();
						_dialog.Show(DialogAnimations.GrowShrinkAlpha);
						SwingGameMain.stageGui.AddChild(_dialog);

						_dialog.DialogClosed += HandleDialogClosed;
						// Setting -3 means the next upsell needs three more unlock buttons shown
						// than the threshold.
						Stats.instance.ignoredUnlockButtons = -3;
					}
				}
			}
		}
        
		// GameOver is set last, after the menu and any dialog are in place.
		_stateMachine.state = GamePageStates.GameOver;
		_progress = 0f;
    }

    /// <summary>
    /// Replay reuses the same fade-in start as the idle Play button.
    /// </summary>
    private void Replay()
    {
        StartNewGame();
    }

    private void StartSharing()
    {
        // The flag is set before sharing starts; Stats reads it elsewhere.
        Stats.instance.skipNextSessionReset = true;

        _gameOverMenu.PrepForSharing();

        string txt = string.Format(TextManager.GetInstance().GetText("SHARE_TEXT_SCORE"), Stats.instance.scoreLast.ToString("#,##0"));
        SocialManager.instance.Share(txt, screenshotName, SocialManagerMode.Make_New_Screenshot);

        // HandleUpdate polls the social manager while in Sharing.
        _stateMachine.state = GamePageStates.Sharing;
    }

    private void EndSharing()
    {
        _gameOverMenu.EndSharing();

        _stateMachine.state = GamePageStates.GameOver;
    }

    /// <summary>
    /// Starts the fade to black; the midpoint of GoHome swaps the game-over menu for the main menu.
    /// </summary>
    private void StartGoingHome()
    {
        _cover.alpha = 0f;
        SwingGameMain.stageTransition.AddChild(_cover);

        _stateMachine.state = GamePageStates.GoHome;
        _progress = 0f;
    }


    /// <summary>
    /// The cover was fully faded in, so removing it reveals the main menu; the state returns to
    /// Idle.
    /// </summary>
    private void FinishGoingHome()
    {
        _cover.RemoveFromContainer();
        _stateMachine.state = GamePageStates.Idle;
        _progress = 0f;
    }

    /// <summary>
    /// Shared by the idle start and by replay. It resets the labels and adds the cover at alpha 0,
    /// then Starting fades it in.
    /// </summary>
    private void StartNewGame()
    {
        SoundPlayer.instance.PauseMusic();

        _labelScore.text = "0";
        _displayedScore = 0;

        _labelDiamonds.text = "" + Stats.instance.diamondsBalance.ToString("#,##0");
        _displayedDiamondBalance = Stats.instance.diamondsBalance;
        // EndRound decrements this counter; once it reaches zero or below, it restarts at 4.
        if (Stats.instance.nextIncentivizedAdCount <= 0)
        {
            Stats.instance.nextIncentivizedAdCount = 4;
        }

        _stateMachine.state = GamePageStates.Starting;
        _progress = 0f;

        ScoresAndAchievementsManager.instance.LoadScores(false);

        _cover.alpha = 0f;
        SwingGameMain.stageTransition.AddChild(_cover);
    }

    /// <summary>
    /// Runs every frame: updates the game, menus and background, advances the current state, then
    /// animates the labels.
    /// </summary>
    public override void HandleUpdate()
    {
        // The game is frozen while a dialog is open.
        if (_dialog == null)
        {
            _game.Update(SwingGameMain.time);
        }

        _gameOverMenu.Update(SwingGameMain.time);

        _background.offsetX = _game.offsetX;
        _background.Update(SwingGameMain.time);


        float oldProgress;

        switch (_stateMachine.state)
        {
            case GamePageStates.Idle:

                break;

            case GamePageStates.Starting:

                oldProgress = _progress;
                // At 2 per second, the midpoint comes after 0.25 s and Done after 0.5 s.
                _progress += 2f * SwingGameMain.time;

                _cover.alpha = NMMath.Lerp(0f, 1f, NMMath.C_curve(_progress));
                // Checking that 0.5 was crossed during this frame makes the reset run exactly
                // once, even when a long frame skips past 0.5. The game, background and menus are
                // swapped behind the cover.
                if (oldProgress < 0.5f && _progress >= 0.5f)
                {
                    _background.Reset(NMRandom.Int(Background.nrOfBackgrounds));
                    _game.StartNewGame();
                    _game.Intro();

                    _menu.RemoveFromContainer();
                    _gameOverMenu.RemoveFromContainer();

                    SwingGameMain.stageGame.alpha = 1f;
                }

                // Done leads to BeginPlaying, which removes the cover and switches to Playing.
                if (_progress >= 1f)
                {
                    _stateMachine.HandleEvent(GamePageEvents.Done);
                }


                break;

            case GamePageStates.Playing:

                // Nothing else reads the flag here; it is only cleared.
                if (_touched)
                {
                    _touched = false;
                }

                // Only one point is shown per frame; a jump from 3 to 6 takes three frames. No
                // pulse starts for the first point or while a pulse is running.
                if (Stats.instance.scoreGame != _displayedScore)
                {
                    _displayedScore++;
                    _labelScore.text = _displayedScore.ToString("#,##0");

                    if (_bumpingScore == false && _displayedScore > 1)
                    {
                        _bumpingScore = true;
                        _bumpProgress = 0f;
                    }
                }
                // Game over is detected by polling the game's own state.
                if (_game.state == GameStates.Game_Over)
                {
                    _stateMachine.HandleEvent(GamePageEvents.Game_Over);
                }


                break;


            case GamePageStates.Ending:

                // One second at 1 per second before Done.
                _progress += 1f * SwingGameMain.time;
                if (_progress >= 1f)
                {
                    _stateMachine.HandleEvent(GamePageEvents.Done);
                }

                break;

            case GamePageStates.GoHome:

                oldProgress = _progress;
                _progress += 2f * SwingGameMain.time;

                _cover.alpha = NMMath.Lerp(0f, 1f, NMMath.C_curve(_progress));
                // Midpoint of the fade home: the game is cleaned up and the main menu is rebuilt
                // behind the cover.
                if (oldProgress < 0.5f && _progress >= 0.5f)
                {
                    _gameOverMenu.RemoveFromContainer();

                    _game.CleanUp();
                    _menu.Setup();
                    SwingGameMain.stageGui.AddChild(_menu);
                }

                if (_progress >= 1f)
                {
                    _stateMachine.HandleEvent(GamePageEvents.Done);
                }

                break;

            case GamePageStates.GameOver:

                break;

            case GamePageStates.Sharing:

                // The social manager is updated only while sharing.
                SocialManager.instance.Update(SwingGameMain.time);
                // Sharing stays in this state until the social manager reports Done. EndSharing then
                // returns to GameOver.
                if (SocialManager.instance.state == SocialManagerStates.Done)
                {
                    _stateMachine.HandleEvent(GamePageEvents.Done);
                }

                break;
        }

        // The score label fades in once the first point is scored while playing, and fades out in
        // every other state.
        if (_stateMachine.state == GamePageStates.Playing)
        {
            if (Stats.instance.scoreGame >= 1 && _labelScore.alpha < 1f)
            {
                _labelScore.alpha = NMMath.Merge(_labelScore.alpha, 1f, 10f * SwingGameMain.time);
            }
        }
        else
        {
            if (_labelScore.alpha > 0f)
            {
                _labelScore.alpha = NMMath.Merge(_labelScore.alpha, 0f, 10f * SwingGameMain.time);
            }
        }

        // Moves 5 at a time while more than 5 away, otherwise 1; from 3 to 15 it shows 8, 13, 14,
        // 15. It pauses while a dialog is open.
        if (Stats.instance.diamondsBalance != _displayedDiamondBalance)
        {
            if (_dialog == null)
            {
                if (_displayedDiamondBalance < Stats.instance.diamondsBalance)
                {
                    if (_displayedDiamondBalance < Stats.instance.diamondsBalance - 5)
                    {
                        _displayedDiamondBalance += 5;
                    }
                    else
                    {
                        _displayedDiamondBalance++;
                    }
                }
                else
                {
                    if (_displayedDiamondBalance > Stats.instance.diamondsBalance + 5)
                    {
                        _displayedDiamondBalance -= 5;
                    }
                    else
                    {
                        _displayedDiamondBalance--;
                    }
                }
                _labelDiamonds.text = "" + _displayedDiamondBalance.ToString("#,##0");
                _diamondsSpacer.UpdatePositions();
                // Repositions after every text change to keep the right alignment as the width
                // changes.
                _diamondsSpacer.x = Futile.screen.halfWidth - _diamondsSpacer.width * 0.5f - Defines.GUI_SPACING * 2f;
                _diamondsSpacer.y = Futile.screen.halfHeight - _diamondsSpacer.height * 0.5f - Defines.GUI_SPACING * 2f;
            }
        }

        if (_bumpingScore)
        {
            _bumpProgress += SwingGameMain.time * 5f;
            // Scale is 1 + sin(pi * p) * 0.15, which peaks at 1.15 when p is 0.5 and returns to 1
            // at the end.
            _labelScore.scale = 1f + Mathf.Sin(_bumpProgress * Mathf.PI) * 0.15f;
            if (_bumpProgress >= 1f)
            {
                _labelScore.scale = 1f;
                _bumpingScore = false;
                _bumpProgress = 0f;
            }
        }
    }
    
    //--------FSingleTouchableInterface-------
    public bool HandleSingleTouchBegan(FTouch touch)
    {
        // The touch is recorded in every state but only forwarded to the game while playing; the
        // method returns true in every state.
        _touched = true;
        _touchPos = touch.position;

        switch (_stateMachine.state)
        {
            case GamePageStates.Playing:

                _game.TouchStart(_touchPos);
                break;
        }

        return true;
    }

    public void HandleSingleTouchMoved(FTouch touch)
    {
        _touchPos = touch.position;

        switch (_stateMachine.state)
        {
            case GamePageStates.Playing:

                break;
        }
    }

    public void HandleSingleTouchEnded(FTouch touch)
    {
        switch (_stateMachine.state)
        {
            case GamePageStates.Playing:

                // Releases the game's touch only while playing; _touched is cleared in every
                // state.
                _game.TouchStop();
                break;
        }

        _touched = false;
    }

    public void HandleSingleTouchCanceled(FTouch touch)
    {
        // A cancelled touch is handled like a lift, so the game isn't left holding a touch.
        HandleSingleTouchEnded(touch);
    }
    
}
