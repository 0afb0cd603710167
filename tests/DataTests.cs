using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Saved data, settings, characters, achievements, the score service, sharing and the texts,
/// through the game as SwingGameMain joins them (issue 5).
/// </summary>
public class DataTests
{
	private const string Scores = "a,Alice,50,true\nb,Bob,40,false\nc,Carol,30,true\nf,Fay,2,true\n";

	/// <summary>
	/// Boots the game with a signed-in player and other players' scores when given.
	/// </summary>
	private static GameHarness Boot(string player = null, string scores = null)
	{
		GameHarness game = new GameHarness();

		if (scores != null)
		{
			string path = Path.Combine(game.dataFolder, "scores.txt");
			File.WriteAllText(path, scores);
			Environment.SetEnvironmentVariable("SWING_SCORES", path);
		}

		Environment.SetEnvironmentVariable("SWING_PLAYER", player);
		game.Start();
		game.Wait(1);
		return game;
	}

	/// <summary>
	/// Play, and the tutorial's first jump: the tap after the rope stops lands, scoring 1.
	/// </summary>
	private static void Play(GameHarness game)
	{
		game.TapOn("Button_Play", 3);
		game.Tap(0, 0);
		game.Wait(3);
	}

	/// <summary>
	/// The finger held down until the player walks off the back; ends on the game-over menu.
	/// </summary>
	private static void WalkOff(GameHarness game)
	{
		game.Down(0, 0);
		game.Wait(8);
		game.Up(0, 0);
		game.Wait(1);
		Assert.True(game.Shows("Button_Replay"), "no game-over menu");
	}

	[Fact]
	public void SavedStateIsThereInTheNextStart()
	{
		using (GameHarness game = Boot())
		{
			DateTime giftTime = new DateTime(2031, 5, 6, 7, 8, 9);
			Stats.instance.diamondsBalance = 150;
			Settings.instance.activeCharacter = "Robot";
			CharacterData.instance.GetCharInfo("Robot").unlocked = true;
			CharacterData.instance.GetCharInfo("Robot").record = 9;
			FreeGiftManager.instance.state = FreeGiftStates.Waiting;
			FreeGiftManager.instance.nrOfGiftsClaimed = 3;
			FreeGiftManager.instance.nextGiftTime = giftTime;

			game.Restart();

			Assert.Equal(150, Stats.instance.diamondsBalance);
			Assert.Equal("Robot", CharacterData.instance.GetActiveCharacter());
			Assert.True(CharacterData.instance.GetCharInfo("Robot").unlocked);
			Assert.Equal(9, CharacterData.instance.GetCharInfo("Robot").record);
			Assert.Equal(FreeGiftStates.Waiting, FreeGiftManager.instance.state);
			Assert.Equal(3, FreeGiftManager.instance.nrOfGiftsClaimed);
			Assert.Equal(giftTime, FreeGiftManager.instance.nextGiftTime);
		}
	}

	[Fact]
	public void SavedTextEditedByHandIsRefusedAndTheDefaultsLoad()
	{
		using (GameHarness game = Boot())
		{
			Stats.instance.diamondsBalance = 150;
			Settings.instance.soundFxOn = false;
			EngineHost.Quit();

			// Raise the balance in the saved text and encode it again; the check stays the old one.
			string file = Path.Combine(game.dataFolder, PlayerPrefs.FileName);
			string prefs = File.ReadAllText(file);
			string saved = prefs.Split("\"Stats\": \"")[1].Split('"')[0];
			string encoded = saved.Substring(saved.IndexOf(':') + 1);
			string edited = encoded.Decode().Replace("\"diamondsBalance\":150", "\"diamondsBalance\":9999").Encode();
			Assert.NotEqual(encoded, edited);
			File.WriteAllText(file, prefs.Replace(encoded, edited));
			game.Start();

			Assert.Equal(0, Stats.instance.diamondsBalance);
			Assert.False(Settings.instance.soundFxOn);
		}
	}

	[Fact]
	public void NewDayClearsDailyRecordAndNewStartOrResumeClearsSessionRecord()
	{
		using (GameHarness game = Boot())
		{
			Stats.instance.scoreDailyRecord = 5;
			Stats.instance.scoreSessionRecord = 5;
			game.Restart();

			Assert.Equal(5, Stats.instance.scoreDailyRecord);
			Assert.Equal(0, Stats.instance.scoreSessionRecord);

			Stats.instance.scoreSessionRecord = 5;
			EngineHost.Pause(true);
			EngineHost.Pause(false);
			Assert.Equal(0, Stats.instance.scoreSessionRecord);

			// A share just before the app closed keeps the session record over one start.
			Stats.instance.scoreSessionRecord = 5;
			Stats.instance.skipNextSessionReset = true;
			game.Restart();
			Assert.Equal(5, Stats.instance.scoreSessionRecord);
			Assert.False(Stats.instance.skipNextSessionReset);

			Stats.instance.lastPlayedDate = DateTime.Today.AddDays(-1);
			Stats.instance.Save();
			game.Restart();

			Assert.Equal(0, Stats.instance.scoreDailyRecord);
		}
	}

	[Fact]
	public void SocialPageUnlockAndChosenCharacterLast()
	{
		using (GameHarness game = Boot())
		{
			// A new player's start character has its tile in the grid, selected.
			game.TapOn("Button_Characters", 1);
			Assert.True(game.Shows("Unlocked: 1/33"));
			Assert.Equal("Rookie", ((CharacterView)game.Find("Character_Select").node.container).charInfo.characterId);
			game.TapOn("Telbetor", 1);

			Assert.Contains("OpenURL: https://www.facebook.com/Telbetor", game.Output);
			Assert.True(game.Shows("Unlocked: 2/33"));
			Assert.Equal("Ninja", Settings.instance.activeCharacter);

			game.TapOn("Characters/Rookie", 1);
			game.Restart();

			Assert.True(CharacterData.instance.GetCharInfo("Ninja").unlocked);
			Assert.Equal("Rookie", Settings.instance.activeCharacter);

			// On a screen taller than the dialog nothing scrolls, and taps and the back key still work.
			EngineHost.Quit();
			game.Start(3000);
			game.Wait(1);
			game.TapOn("Button_Characters", 1);
			game.TapOn("Characters/Ninja", 1);
			Assert.Equal("Ninja", Settings.instance.activeCharacter);
			game.Back();
			game.Wait(1);
			Assert.False(game.Shows("Unlocked: 2/33"));
		}
	}

	[Fact]
	public void RoundEarnsWhoopsReportedAndMenuShowsCompletion()
	{
		using (GameHarness game = Boot("Me"))
		{
			Play(game);
			WalkOff(game);

			Assert.Contains("Social: ReportProgress ACHIEVEMENT_ID_WHOOPS 100%", game.Output);

			game.TapOn("Button_Home", 1);

			// Whoops is 1 of the 17 achievements.
			Assert.True(game.Shows("Completion: 5.9%"));
		}
	}

	[Fact]
	public void SignedInScoreIsPostedAndFriendNameStandsOnThePlatformThatPassesIt()
	{
		using (GameHarness game = Boot("Me", Scores))
		{
			Play(game);

			Assert.Equal(1, Stats.instance.scoreGame);
			Assert.True(game.Shows("Fay"));

			WalkOff(game);

			Assert.Contains("Social: ReportScore 1 to LEADERBOARD_ID_SCORE (best 1)", game.Output);
			Assert.Equal(ScorePostStates.Posted, ScoresAndAchievementsManager.instance.scorePostState);
		}
	}

	[Fact]
	public void ShareFromGameOverMenuGoesToDoneAndTheMenuReturns()
	{
		using (GameHarness game = Boot())
		{
			Play(game);
			WalkOff(game);
			game.TapOn("Share", 1);

			Assert.Contains("android.intent.action.SEND", game.Output);
			Assert.Contains("I swung my way to 1 points!", game.Output);
			Assert.Equal(SocialManagerStates.Done, SocialManager.instance.state);
			SocialManager.instance.Update(GameHarness.FrameTime);
			Assert.Equal(SocialManagerStates.Idle, SocialManager.instance.state);

			// Coming back from the share sheet keeps the session record, the next resume not.
			EngineHost.Pause(true);
			EngineHost.Pause(false);
			Assert.Equal(1, Stats.instance.scoreSessionRecord);
			EngineHost.Pause(true);
			EngineHost.Pause(false);
			Assert.Equal(0, Stats.instance.scoreSessionRecord);

			game.TapOn("Button_Replay", 1);
			Assert.False(game.Shows("Button_Replay"));
		}
	}

	[Fact]
	public void CharacterCountsAndPrizeChoice()
	{
		using (GameHarness game = Boot())
		{
			CharacterData characters = CharacterData.instance;

			// Each prize is a locked diamond character, and PageGame reads unlocked < unlockable
			// as "some are left to unlock", whether Ninja is unlocked or not.
			for (int unlocked = 1; unlocked < 32; unlocked++)
			{
				bool ninja = unlocked % 2 == 0;
				characters.GetCharInfo("Ninja").unlocked = ninja;
				Assert.Equal(unlocked + (ninja ? 1 : 0), characters.CountUnlockedCharacters());
				Assert.Equal(32 - unlocked, characters.CountCharactersLeftToUnlock());
				Assert.True(characters.CountUnlockedCharacters() < characters.CountUnlockableCharacters());

				CharInfo prize = characters.GetRandomPrizeCharacter();
				Assert.True(prize.unlockable && !prize.unlocked, prize.characterId);
				prize.unlocked = true;
			}

			Assert.Null(characters.GetRandomPrizeCharacter());
			foreach (bool ninja in new[] { false, true })
			{
				characters.GetCharInfo("Ninja").unlocked = ninja;
				Assert.Equal(characters.CountUnlockedCharacters(), characters.CountUnlockableCharacters());
			}
			game.TapOn("Button_Characters", 1);
			Assert.True(game.Shows("Unlocked: 33/33"));
		}
	}

	[Fact]
	public void GetScoreAndGetScoreInRangeOnALoadedList()
	{
		using (GameHarness game = Boot("Me", Scores))
		{
			ScoresAndAchievementsManager scores = ScoresAndAchievementsManager.instance;
			scores.ReportScore(45, Leaderboards.Best_Score);
			scores.LoadScores(true);
			Assert.Equal(ScoreLoadStates.Loaded, scores.scoreLoadState);

			// Global: Alice 50, Me 45, Bob 40, Carol 30, Fay 2; friends: Alice, Me, Carol, Fay.
			Assert.Equal("Alice", scores.GetScore(Leaderboards.Best_Score, LeaderboardPlayerScopes.Global, 1).alias);
			Assert.Equal("Bob", scores.GetScore(Leaderboards.Best_Score, LeaderboardPlayerScopes.Global, 3).alias);
			Assert.Equal("Carol", scores.GetScore(Leaderboards.Best_Score, LeaderboardPlayerScopes.Friends, 3).alias);
			Assert.Null(scores.GetScore(Leaderboards.Best_Score, LeaderboardPlayerScopes.Global, 6));
			Assert.Equal(2, scores.GetRank(Leaderboards.Best_Score, LeaderboardPlayerScopes.Global));

			// Friends first, then the global list, never the local player.
			Assert.Equal("Carol", scores.GetScoreInRange(Leaderboards.Best_Score, 2, 40).alias);
			Assert.Equal("Bob", scores.GetScoreInRange(Leaderboards.Best_Score, 30, 40).alias);
			Assert.Null(scores.GetScoreInRange(Leaderboards.Best_Score, 41, 45));
			Assert.Null(scores.GetScoreInRange(Leaderboards.Best_Score, 50, 100));
		}
	}

	[Fact]
	public void EveryLanguageHasEachEnglishKeyWithItsPlaceholders()
	{
		using (GameHarness game = Boot())
		{
			TextManager texts = TextManager.GetInstance();
			string[] lines = ((TextAsset)Resources.Load("Languages/English", typeof(TextAsset))).text.Split('\n');

			foreach (string language in TextManager.languages)
			{
				Assert.True(texts.LoadLanguage(language), language);

				for (int i = 0; i + 1 < lines.Length; i += 2)
				{
					string text = texts.GetText(lines[i]);
					Assert.True(text != "UNKNOWN_TEXT_KEY" && Placeholders(lines[i + 1]) == Placeholders(text), language + " " + lines[i] + ": " + text);
				}
			}
		}
	}

	private static string Placeholders(string text)
	{
		return string.Join(",", Regex.Matches(text, @"\{\d+\}").Select(m => m.Value).OrderBy(p => p));
	}
}
