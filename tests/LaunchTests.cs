/*
 * Starts the game through GameHarness and checks the home menu, the stats loaded from a save, the
 * language picked from the machine's culture, and the music and sound lines the game logs. Stats
 * tests save values, restart on the same folder and read them back from the screen; the audio test
 * reads the captured console output.
 */
using System;
using System.Globalization;
using Xunit;

public class LaunchTests
{
	/// <summary>
	/// Every start must show these nodes, whether or not a record is saved.
	/// </summary>
	private static readonly string[] MenuNodes = { "Logo", "Button_Play", "Button_Characters", "Button_Settings", "Button_Twitter", "Button_Like" };

	/// <summary>
	/// Saves a record of 42 over 7 games, then starts the app again on that save.
	/// </summary>
	private static void SaveRecordAndRestart(GameHarness game)
	{
		Stats.instance.scoreRecord = 42;
		Stats.instance.gamesPlayed = 7;
		// Restart forgets the singletons, so these values reach the new start only through this
		// save.
		Stats.instance.Save();
		game.Restart();
		game.Wait(1);
	}

	private static void StartIn(string culture, Action<GameHarness> check)
	{
		CultureInfo old = CultureInfo.CurrentUICulture;
		// Set before the harness starts the game, so the game's start sees this culture.
		CultureInfo.CurrentUICulture = new CultureInfo(culture);
		try
		{
			using (GameHarness game = new GameHarness())
			{
				game.Start();
				SaveRecordAndRestart(game);
				check(game);
			}
		}
		finally
		{
			// Restored even when a check fails, so later tests run in the old culture.
			CultureInfo.CurrentUICulture = old;
		}
	}

	[Fact]
	public void FirstStartShowsTheHomeMenuWithoutStats()
	{
		using (GameHarness game = new GameHarness())
		{
			game.Start();
			game.Wait(1);
			foreach (string node in MenuNodes)
			{
				Assert.True(game.Shows(node), node);
			}
			// Names can be null, so the null check comes before StartsWith.
			Assert.DoesNotContain(game.Screen(), e => e.name != null && (e.name.StartsWith("Best score") || e.name.StartsWith("Games played")));
		}
	}

	[Fact]
	public void StartWithASavedRecordShowsItsStats()
	{
		using (GameHarness game = new GameHarness())
		{
			game.Start();
			SaveRecordAndRestart(game);
			foreach (string node in MenuNodes)
			{
				Assert.True(game.Shows(node), node);
			}
			// 5 of the 17 achievements are earned by 7 games and a record of 42.
			Assert.True(game.Shows("Best score: 42"));
			Assert.True(game.Shows("Games played: 7"));
			Assert.True(game.Shows("Completion: 29.4%"));
			// A larger y is higher on screen, so the stats line sits above Play.
			Assert.True(game.Find("Best score: 42").y > game.Find("Button_Play").y);
			Assert.Equal(42, Stats.instance.scoreRecord);
		}
	}

	[Fact]
	public void TextsFollowTheMachineLanguageWithEnglishWhenItHasNoFile()
	{
		StartIn("fr-FR", game =>
		{
			Assert.Equal("French", TextManager.GetInstance().language);
			Assert.True(game.Shows("Meilleur score : 42"));
			Assert.True(game.Shows("Parties jouées : 7"));
		});
		StartIn("de-DE", game =>
		{
			// German has no file, so the game logs the miss and the texts stay English.
			Assert.Contains("Languages/German file not found.", game.Output);
			Assert.True(game.Shows("Best score: 42"));
			Assert.True(game.Shows("Games played: 7"));
		});
	}

	/// <summary>
	/// Starts a round from the menu and swings once (hold, then release).
	/// </summary>
	private static void PlayAndSwing(GameHarness game)
	{
		// The 2 seconds let the fade into the round finish before the hold starts.
		game.TapOn("Button_Play", 2);
		game.Down(0, 0);
		game.Wait(1);
		game.Up(0, 0);
		game.Wait(1);
	}

	[Fact]
	public void MusicPlaysAtLaunchAndPausesInARoundWhileEffectsPlay()
	{
		using (GameHarness game = new GameHarness())
		{
			game.Start();
			game.Wait(1);
			Assert.Contains("Music: Music (Music volume 1)", game.Output);
			Assert.DoesNotContain("Music paused", game.Output);
			// Cleared so the checks below see only what the round logs, not the launch's music
			// line.
			game.ClearOutput();
			PlayAndSwing(game);
			Assert.Contains("Music paused: Music", game.Output);
			Assert.Contains("Sound: Whoosh (Sound FXs volume 1)", game.Output);
		}
	}
}
