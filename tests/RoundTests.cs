using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A round (job 2, issue 4): Play, the rope paid out while the player walks back, a touch that
/// ends to swing, landings, crashes and the walk off the back; then the rules under it (the
/// shuffle bag, the platform's hit index and the generator's narrow-platform gap, issue 7 item 5).
/// </summary>
public class RoundTests
{
	[Fact]
	public void TutorialFirstJumpLandsAndScoresOne()
	{
		using (GameHarness game = Play(true))
		{
			// The rope stops short of the target by itself; a tap then swings onto it.
			WaitForRope(game);
			game.Wait(1.5f);
			game.Tap(0, 0);
			game.Wait(2);

			Assert.Equal(1, Stats.instance.scoreGame);
		}
	}

	[Fact]
	public void SwingReleasedAtOnceCrashesIntoOwnPlatformAndEndsRound()
	{
		using (GameHarness game = Play(true))
		{
			CharacterData.instance.GetCharInfo("Rookie").record = 50;
			WaitForRope(game);
			game.Tap(0, 0);
			game.Wait(4.6f);

			Player player = Node<Player>(game);
			Assert.Equal(PlayerStates.Crashed, player.state);
			Assert.False(player.crashedAgainstNextPlatform);
			Assert.Equal(1, Stats.instance.gamesPlayed);
			Assert.Equal(0, Stats.instance.scoreLast);
			// The character keeps its best round.
			Assert.Equal(50, CharacterData.instance.GetCharInfo("Rookie").record);
			Assert.True(game.Shows("Button_Replay"));
		}
	}

	[Fact]
	public void NeverReleasingWalksOffTheBackAndEndsRound()
	{
		using (GameHarness game = Play(false))
		{
			game.Wait(6.5f);

			Assert.Equal(PlayerStates.Walked_Off, Node<Player>(game).state);
			Assert.Equal(1, Stats.instance.walkedOffBackTotal);
			Assert.Equal(1, Stats.instance.gamesPlayed);
			Assert.True(game.Shows("Button_Replay"));
		}
	}

	[Fact]
	public void RopeWaitsAfterALandingAndTheFallOffTheBackHitsAfterALongRound()
	{
		using (GameHarness game = Play(false))
		{
			// Half a second landed, half a second for the camera, then 0.35 s before the rope.
			SwingTo(game, to => 0);
			int frames = 0;
			for (; Node<Player>(game).state != PlayerStates.Roping; frames++)
			{
				game.Frames(1);
			}
			Assert.True(frames * GameHarness.FrameTime > 1.3f, frames + " frames");

			for (int jump = 0; jump < 20; jump++)
			{
				SwingTo(game, to => 0);
			}
			game.Down(0, 0);
			while (Node<Player>(game).state != PlayerStates.Walked_Off)
			{
				game.Frames(1);
			}
			game.ClearOutput();
			game.Frames(90);
			Assert.Contains("Sound: Hit", game.Output);
		}
	}

	[Fact]
	public void FirstGeneratedPlatformHasNoDiamond()
	{
		for (int round = 0; round < 20; round++)
		{
			using (GameHarness game = Play(true))
			{
				Assert.False(Target(game).HasDiamond());
			}
		}
	}

	[Fact]
	public void SweetSpotLandingsScoreTheStreakAndAMissResetsIt()
	{
		using (GameHarness game = Play(false))
		{
			Assert.Equal(PlayerStates.Landed, SwingTo(game, to => 0).state);
			Assert.Equal(2, Stats.instance.scoreGame);
			SwingTo(game, to => 0);
			Assert.Equal(5, Stats.instance.scoreGame);

			// A one-top platform is all sweet spot, so the miss waits for a wider one.
			while (Target(game).widthInColumns < 2)
			{
				SwingTo(game, to => 0);
			}
			int score = Stats.instance.scoreGame;
			Player player = SwingTo(game, to => to.width * 0.5f - 4);
			Assert.Equal(PlayerStates.Landed, player.state);
			Assert.Equal(score + 1, Stats.instance.scoreGame);
			SwingTo(game, to => 0);
			Assert.Equal(score + 3, Stats.instance.scoreGame);
		}
	}

	[Fact]
	public void DiamondMetOnTheWayIsCollectedAndOneNotMetIsLost()
	{
		using (GameHarness game = Play(false))
		{
			int collected = 0;
			int lost = 0;

			for (int jump = 0; jump < 80 && (collected == 0 || lost == 0); jump++)
			{
				// The diamond floats above the target's centre: landing there meets it, landing
				// near the right edge of a wide target (the feet come from the right) does not.
				Platform target = Target(game);
				bool diamond = target.HasDiamond();
				bool avoid = diamond && lost == 0 && target.widthInColumns >= 3;
				Assert.Equal(PlayerStates.Landed, SwingTo(game, to => avoid ? to.width * 0.5f - 4 : 0).state);

				if (diamond)
				{
					collected += avoid ? 0 : 1;
					lost += avoid ? 1 : 0;
				}
				Assert.Equal(collected, Stats.instance.diamondsBalance);
				Assert.Equal(collected, Stats.instance.diamondsCollectedGame);
				Assert.Equal(collected, Stats.instance.diamondsCollectedTotal);
				Assert.Equal(lost, Stats.instance.diamondsLostTotal);
			}

			Assert.True(collected > 0 && lost > 0);
		}
	}

	[Fact]
	public void ShuffleBagHandsEachItemItsQuantityPerBag()
	{
		ShuffleBag<int> bag = new ShuffleBag<int>();
		bag.Add(7, 3);
		bag.AddRange(1, 2, 2);
		bag.AddSequence(1);
		int[] expected = { 0, 1, 1, 2, 2, 7, 7, 7 };
		HashSet<string> orders = new HashSet<string>();

		for (int n = 0; n < 20; n++)
		{
			int[] drawn = Enumerable.Range(0, expected.Length).Select(i => bag.Next()).ToArray();
			Assert.Equal(expected, drawn.OrderBy(i => i));
			orders.Add(string.Join(",", drawn));
		}

		Assert.True(orders.Count > 1);
	}

	[Fact]
	public void PlatformHitIndexAtEdgesOutsideAndForEvenWidths()
	{
		using (GameHarness game = new GameHarness())
		{
			game.Start();
			Platform platform = new Platform();
			float top = Platform.topWidth;

			platform.Reset(3, false);
			Assert.Equal(0, platform.GetHitIdx(-1.5f * top));
			Assert.Equal(2, platform.GetHitIdx(1.49f * top));
			Assert.Equal(-1, platform.GetHitIdx(-1.51f * top));
			Assert.Equal(3, platform.GetHitIdx(1.51f * top));

			// Even widths draw the middle (sweet spot) top at the centre, with half tops at the
			// edges, so the tops' borders sit half a top further right.
			platform.Reset(4, false);
			Assert.Equal(platform.sweetSpotIdx, platform.GetHitIdx(0));
			Assert.Equal(0, platform.GetHitIdx(-0.51f * top));
			Assert.Equal(2, platform.GetHitIdx(0.51f * top));
			Assert.Equal(3, platform.GetHitIdx(1.99f * top));
		}
	}

	[Fact]
	public void GeneratorKeepsNarrowPlatformsGapAtLeastItsDrop()
	{
		using (GameHarness game = new GameHarness())
		{
			game.Start();
			Game round = new Game();
			round.StartNewGame();
			// At this score the narrow platforms' drops are scaled least.
			Stats.instance.scoreGame = 12;
			round.Intro();

			for (int n = 0; n < 1500; n++)
			{
				round.StartPrepPlatforms();
				List<Platform> platforms = new List<Platform>();
				CollectPlatforms(SwingGameMain.stageGame, platforms);
				platforms = platforms.OrderBy(p => p.platformId).ToList();
				Platform from = platforms[platforms.Count - 2];
				Platform to = platforms[platforms.Count - 1];

				float gap = (to.xBase - to.width * 0.5f) - (from.xBase + from.width * 0.5f);
				float drop = from.yBase - to.yBase;
				// Drops of narrow platforms are raised to 20 after the gap is chosen.
				if (to.widthInColumns <= 2 && drop > 20.1f)
				{
					Assert.True(gap >= drop - 0.1f, "gap " + gap + " < drop " + drop + " for " + to.widthInColumns + " tops");
				}
			}
		}
	}

	private static GameHarness Play(bool tutorial)
	{
		GameHarness game = new GameHarness();
		game.Start();
		if (!tutorial)
		{
			// Intro's rule: a record of 7 and a score in the last game skip the tutorial.
			Stats.instance.scoreRecord = 7;
			Stats.instance.recentScores[0] = 7;
			Stats.instance.recentScoreIdx = 1;
		}
		game.TapOn("Button_Play", 0);
		return game;
	}

	private static T Node<T>(GameHarness game) where T : FNode
	{
		return game.Screen().Select(e => e.node).OfType<T>().FirstOrDefault();
	}

	private static Player WaitForRope(GameHarness game)
	{
		Player player = Node<Player>(game);
		for (int n = 0; n < 600 && (player == null || player.state != PlayerStates.Roping); n++)
		{
			game.Frames(1);
			player = Node<Player>(game);
		}
		Assert.Equal(PlayerStates.Roping, player.state);
		return player;
	}

	/// <summary>
	/// The platform to jump to, once the rope is paid out towards it.
	/// </summary>
	private static Platform Target(GameHarness game)
	{
		WaitForRope(game);
		return game.Screen().Select(e => e.node).OfType<Platform>().OrderBy(p => p.platformId).Last();
	}

	/// <summary>
	/// Holds the finger down while the rope grows and lifts it when the feet, which circle the top
	/// right corner of the player's platform at the rope's length plus the body's, would come down
	/// on the target's top at the given x from its centre; returns the player once the swing ends.
	/// </summary>
	private static Player SwingTo(GameHarness game, Func<Platform, float> aim)
	{
		Player player = WaitForRope(game);
		List<Platform> platforms = game.Screen().Select(e => e.node).OfType<Platform>().OrderBy(p => p.platformId).ToList();
		Platform from = platforms[platforms.Count - 2];
		Platform to = platforms[platforms.Count - 1];
		float body = Mathf.Sqrt(player.attachX * player.attachX + player.attachY * player.attachY);
		float drop = from.yBase - to.y;
		float dx = to.x + aim(to) - (from.xBase + from.width * 0.5f);

		game.Down(0, 0);
		for (int n = 0; n < 600; n++)
		{
			float reach = Node<Rope>(game).length + body;
			if (reach * reach - drop * drop >= (dx - 1.5f) * (dx - 1.5f))
			{
				break;
			}
			game.Frames(1);
		}
		game.Up(0, 0);

		for (int n = 0; n < 600 && player.state == PlayerStates.Swinging; n++)
		{
			game.Frames(1);
		}
		return player;
	}

	private static void CollectPlatforms(FContainer container, List<Platform> platforms)
	{
		for (int i = 0; i < container.GetChildCount(); i++)
		{
			FNode node = container.GetChildAt(i);
			if (node is Platform)
			{
				platforms.Add((Platform)node);
			}
			else if (node is FContainer)
			{
				CollectPlatforms((FContainer)node, platforms);
			}
		}
	}
}
