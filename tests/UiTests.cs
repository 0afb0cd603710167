using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The menus, the dialogs, the game-over menu with its extra button, sharing and the links, driven
/// through SwingGameMain with taps on the screen.
/// </summary>
public class UiTests
{
	private static GameHarness Boot()
	{
		GameHarness game = new GameHarness();
		game.Start();
		game.Wait(1);
		return game;
	}

	/// <summary>
	/// Starts a round with Play (or Replay) and crashes it.
	/// </summary>
	private static void PlayAndCrash(GameHarness game, string button = "Button_Play")
	{
		game.TapOn(button, 1);
		Crash(game);
	}

	/// <summary>
	/// A tap released at once swings short; waits until the game-over menu is fully open.
	/// </summary>
	private static void Crash(GameHarness game)
	{
		game.Tap(0, 0);
		game.Wait(4.6f);
	}

	/// <summary>
	/// The black cover PageGame fades over the screen while it swaps the menus and the round.
	/// </summary>
	private static bool Covered()
	{
		return FScreenReport.Collect().Any(e => e.node.container == SwingGameMain.stageTransition && e.name == "Blank");
	}

	[Fact]
	public void PlayFadesToARoundAndGameOverLeadsHomeOrToTheNextRound()
	{
		using (GameHarness game = Boot())
		{
			Assert.False(game.Shows("Games played: 0"));
			game.TapOn("Button_Play", 0.15f);
			Assert.True(Covered() && game.Shows("Button_Play"));
			game.Wait(0.2f);
			Assert.True(Covered() && !game.Shows("Button_Play"));
			Assert.Equal(1f, SwingGameMain.stageGame.alpha);
			game.Wait(0.5f);
			Assert.False(Covered());

			// The tutorial's first jump lands once the rope has stopped, then a crash.
			game.Wait(2);
			game.Tap(0, 0);
			game.Wait(2);
			Crash(game);
			Assert.Equal(1, Stats.instance.scoreRecord);
			game.TapOn("Button_Home", 1.2f);
			Assert.True(game.Shows("Button_Play") && !game.Shows("Button_Replay"));
			Assert.True(game.Shows("Best score: 1") && game.Shows("Games played: 1"));

			PlayAndCrash(game);
			game.TapOn("Button_Replay", 1);
			Assert.False(game.Shows("Button_Replay") || game.Shows("Button_Home"));
			Crash(game);
			Assert.Equal(3, Stats.instance.gamesPlayed);
		}
	}

	[Fact]
	public void DialogsOpenFromTheirButtonsAndClose()
	{
		using (GameHarness game = Boot())
		{
			game.TapOn("Button_Characters", 1);
			Assert.True(game.Shows("Unlocked: 1/33"));
			game.TapOn("Button_Close", 1);
			Assert.False(game.Shows("Unlocked: 1/33"));
			game.TapOn("Button_Characters", 1);
			game.Back();
			game.Wait(1);
			Assert.False(game.Shows("Unlocked: 1/33"));

			game.TapOn("Button_Settings", 1);
			game.TapOn("Credits", 1);
			Assert.True(game.Shows("Alex Sample"));
			game.TapOn("Button_Close", 1);
			Assert.False(game.Shows("Alex Sample"));
			game.TapOn("Achievements", 1);
			Assert.True(game.Shows("Play 5 games"));
			game.TapOn("Button_Close", 1);
			Assert.False(game.Shows("Play 5 games"));
			game.TapOn("Button_Close", 1);
			Assert.False(game.Shows("Sound effects"));

			// A tap on the darkened backdrop beside the panel closes the dialog too, one on the
			// panel does not.
			game.TapOn("Button_Settings", 1);
			game.Tap(0, 190);
			game.Wait(1);
			Assert.True(game.Shows("Sound effects"));
			game.Tap(0, 400);
			game.Wait(1);
			Assert.False(game.Shows("Sound effects"));

			// From the game-over menu; Home only works once the dialog is gone.
			PlayAndCrash(game);
			game.TapOn("Button_Achievements", 1);
			Assert.True(game.Shows("Play 5 games"));
			game.TapOn("Button_Close", 1);
			game.TapOn("Button_Home", 1.2f);
			Assert.True(game.Shows("Button_Play"));
		}
	}

	[Fact]
	public void SoundEffectsOffInSettingsMutesThemAndStaysOffAfterANewStart()
	{
		using (GameHarness game = Boot())
		{
			game.TapOn("Button_Settings", 1);
			game.ClearOutput();
			game.TapOn("Checkbox_On", 0.5f);
			Assert.False(Settings.instance.soundFxOn);
			Assert.Contains("Volume: Sound FXs 0", game.Output);
			Assert.Contains("Sound: Button (Sound FXs volume 0)", game.Output);

			game.ClearOutput();
			game.Restart();
			Assert.Contains("Volume: Sound FXs 0", game.Output);
		}
	}

	[Fact]
	public void FreeGiftNeedsARecordAddsItsAmountThenTheCountdownShows()
	{
		using (GameHarness game = Boot())
		{
			// A record brings the gift; the rewarded video is kept away.
			Stats.instance.scoreRecord = 3;
			Stats.instance.nextIncentivizedAdCount = 9;
			PlayAndCrash(game);
			game.TapOn("Free", 2);
			Assert.Equal(100, Stats.instance.diamondsBalance);
			Assert.True(game.Shows("+100"));
			Assert.Equal(FreeGiftStates.Waiting, FreeGiftManager.instance.state);

			// The first gift's 100 diamonds bring the unlock button; without them, the countdown.
			PlayAndCrash(game, "Button_Replay");
			Assert.True(game.Shows("New_Character") || game.Shows("New_Character_2"));
			Stats.instance.diamondsBalance = 0;
			PlayAndCrash(game, "Button_Replay");
			Assert.False(game.Shows("Free"));
			Assert.Contains(game.Screen(), e => Regex.IsMatch(e.name ?? "", "^0:0[12]:\\d\\d$"));

			// Once shown, the countdown waits 30 seconds before it shows again.
			PlayAndCrash(game, "Button_Replay");
			Assert.DoesNotContain(game.Screen(), e => Regex.IsMatch(e.name ?? "", "^0:0[12]:\\d\\d$"));
		}
	}

	[Fact]
	public void RewardedVideoShowsAfterTheFourthGameAndGivesTwentyDiamonds()
	{
		using (GameHarness game = Boot())
		{
			PlayAndCrash(game);
			// No record yet, so no free gift either.
			Assert.False(game.Shows("Earn") || game.Shows("Free"));

			// A record brings the gift; once offered and left unopened, the video takes its place.
			Stats.instance.scoreRecord = 3;
			for (int i = 2; i <= 4; i++)
			{
				PlayAndCrash(game, "Button_Replay");
				Assert.True(game.Shows("Free") == (i < 4) && game.Shows("Earn") == (i == 4));
			}
			Assert.Equal(4, Stats.instance.gamesPlayed);
			game.TapOn("Earn", 1);
			Assert.Equal(20, Stats.instance.diamondsBalance);
			Assert.True(game.Shows("+20"));
		}
	}

	[Fact]
	public void DiamondsShowToGoThenUnlockAndTheUpsellOpensTheUnlockDialog()
	{
		using (GameHarness game = Boot())
		{
			Stats.instance.diamondsBalance = 45;
			PlayAndCrash(game);
			Assert.True(game.Shows("45/100"));

			Stats.instance.diamondsBalance = 150;
			PlayAndCrash(game, "Button_Replay");
			Assert.True(game.Shows("100"));
			Assert.False(game.Shows("New character!"));

			// The second unlock button left alone brings the upsell.
			PlayAndCrash(game, "Button_Replay");
			Assert.True(game.Shows("New character!"));
			game.TapOn("100", 1);
			Assert.Equal(50, Stats.instance.diamondsBalance);
			CharInfo prize = CharacterData.instance.GetCharInfo(Settings.instance.activeCharacter);
			Assert.True(prize.unlocked && prize.characterId != "Rookie");
			Assert.Equal(2, CharacterData.instance.CountUnlockedCharacters());

			game.Wait(6);
			Assert.True(game.Shows("Tap to continue"));
			game.Tap(0, 300);
			game.Wait(1);
			Assert.False(game.Shows("Tap to continue") || game.Shows("100"));
			PlayAndCrash(game, "Button_Replay");
			Assert.Equal(4, Stats.instance.gamesPlayed);
		}
	}

	[Fact]
	public void ShareFromTheUnlockDialogSendsTheNewCharacterWithAScreenshot()
	{
		using (GameHarness game = Boot())
		{
			Stats.instance.diamondsBalance = 100;
			PlayAndCrash(game);
			game.TapOn("100", 5);
			Assert.Equal(0, Stats.instance.diamondsBalance);
			game.ClearOutput();
			game.TapOn("Share", 1);
			Assert.Contains("Screenshot: ", game.Output);
			Assert.Contains("android.intent.action.SEND", game.Output);
			Assert.Contains("I just unlocked a new character!", game.Output);
			Assert.True(Stats.instance.skipNextSessionReset);
		}
	}

	[Fact]
	public void LinksOpenTheirAddresses()
	{
		using (GameHarness game = Boot())
		{
			Assert.Contains("CrossSell.ShowCrossSell(", game.Output);
			game.TapOn("Button_Like", 0.5f);
			Assert.Contains("OpenURL: https://www.facebook.com/Telbetor", game.Output);
			game.TapOn("Button_Twitter", 0.5f);
			Assert.Contains("OpenURL: https://twitter.com/examplestudio", game.Output);
			game.TapOn("Button_Settings", 1);
			game.TapOn("JalneRen", 0.5f);
			Assert.Contains("OpenURL: https://www.facebook.com/JalneRen", game.Output);
			game.TapOn("Button_Close", 1);

			// Rate takes the slot before Facebook, and both requests are used up.
			Stats.instance.rateButtonNeeded = true;
			Stats.instance.facebookButtonNeeded = true;
			PlayAndCrash(game);
			Assert.False(game.Shows("Facebook"));
			game.TapOn("Rate", 0.5f);
			Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.telbetor.swing", game.Output);
			Assert.False(Stats.instance.rateButtonNeeded || Stats.instance.facebookButtonNeeded);
		}
	}

	[Fact]
	public void DialogYesNoHandsBackTheAnswerOfItsButtons()
	{
		using (GameHarness game = Boot())
		{
			Assert.Equal("Yes", Answer(game, "Sure"));
			Assert.Equal("No", Answer(game, "Never"));
		}
	}

	private static string Answer(GameHarness game, string button)
	{
		string answer = null;
		DialogYesNo dialog = new DialogYesNo("Question", "Do you?", "Sure", "Never");
		dialog.DialogClosed += d => answer = (string)d.lastPressedButtonData;
		SwingGameMain.stageGui.AddChild(dialog);
		dialog.Show(DialogAnimations.GrowShrinkAlpha);
		game.Wait(0.5f);
		game.TapOn(button, 0.5f);
		dialog.RemoveFromContainer();
		return answer;
	}
}
