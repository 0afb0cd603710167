/*
 * Signs in on Start. Each sign-in result resets all score state and, on success, starts a forced
 * load of the friends' and global Best_Score boards. Each board load asks for its top entries,
 * then for the players' profiles to get their names, and reports back through LeaderboardLoaded,
 * which counts both boards down to settle the overall load state. Posting scores and reporting
 * achievements go straight to Social, and only the result of a score post is kept.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Scores and achievements through Unity's Social API, which the Google Play games plug-in serves.
/// Nothing is posted, loaded or shown until the player is signed in.
/// </summary>
public class ScoresAndAchievementsManagerGooglePlay : ScoresAndAchievementsManager
{
	private const int _scoresToLoad = 25;

	/// <summary>
	/// Counts the boards of the current load that have still to answer: LoadScores sets it to 2 and
	/// LeaderboardLoaded counts it down.
	/// </summary>
	private int _leaderboardsLoading;

	public override void Start()
	{
		Connect();
	}

	public override void Connect()
	{
		Social.localUser.Authenticate(HandleAuthenticated);
	}

	private void HandleAuthenticated(bool success)
	{
		// A failed sign-in clears these flags too, so the posting, loading and showing calls do
		// nothing until a later Connect succeeds.
		_connected = success;
		_leaderboardsSupported = success;
		_achievementsSupported = success;
		_localPlayerId = success ? Social.localUser.id : null;

		_scoreLoadState = ScoreLoadStates.None;
		_scorePostState = ScorePostStates.None;
		// Fresh lists drop the scores and ranks kept from a previous sign-in.
		_friendScores = new List<Score>();
		_globalScores = new List<Score>();
		_friendRank = -1;
		_globalRank = -1;
		_leaderboardsLoading = 0;

		if (success)
		{
			LoadScores(true);
		}
	}

	public override void ReportScore(long score, Leaderboards leaderboard)
	{
		if (!_connected || !_leaderboardsSupported)
		{
			return;
		}

		// A report made while another is in flight sets Posting again, and the state ends as
		// whichever callback answers last.
		_scorePostState = ScorePostStates.Posting;

		Social.ReportScore(score, GetLeaderboardId(leaderboard), delegate(bool success)
		{
			_scorePostState = success ? ScorePostStates.Posted : ScorePostStates.Failed;
		});
	}

	public override void ReportAchievement(Achievements achievement, float progress)
	{
		string achievementId = GetAchievementId(achievement);

		// Swing_Minus_100_Diamonds has no id on the service: the local achievements dialog alone
		// shows it.
		if (!_connected || !_achievementsSupported || achievementId == null)
		{
			return;
		}

		// With no callback, the result of an achievement report is not tracked.
		Social.ReportProgress(achievementId, progress, null);
	}

	/// <summary>
	/// Loads the friends' and the global leaderboard; a load still running is only restarted when
	/// forced.
	/// </summary>
	public override void LoadScores(bool force = false)
	{
		if (!_connected || !_leaderboardsSupported)
		{
			return;
		}

		if (_scoreLoadState == ScoreLoadStates.Loading && !force)
		{
			return;
		}

		_scoreLoadState = ScoreLoadStates.Loading;
		// Set to two, one per board loaded below.
		_leaderboardsLoading = 2;

		LoadLeaderboard(Leaderboards.Best_Score, LeaderboardPlayerScopes.Friends);
		LoadLeaderboard(Leaderboards.Best_Score, LeaderboardPlayerScopes.Global);
	}

	/// <summary>
	/// A friend's entry (never the local player's) with exactly this score; null when there is none.
	/// </summary>
	public override Score GetFriendScore(int value)
	{
		foreach (Score score in _friendScores)
		{
			// The first match in rank order wins, since each list is sorted by rank when it is
			// loaded.
			if (score.score == value && !score.playerId.Equals(_localPlayerId))
			{
				return score;
			}
		}

		return null;
	}

	public override void ShowLeaderboard(Leaderboards leaderboard)
	{
		if (_connected && _leaderboardsSupported)
		{
			Social.ShowLeaderboardUI();
		}
	}

	public override void ShowAchievements()
	{
		if (_connected && _achievementsSupported)
		{
			Social.ShowAchievementsUI();
		}
	}

	private void LoadLeaderboard(Leaderboards leaderboard, LeaderboardPlayerScopes scope)
	{
		ILeaderboard socialLeaderboard = Social.CreateLeaderboard();
		socialLeaderboard.id = GetLeaderboardId(leaderboard);
		// Any scope other than Friends maps to Global.
		socialLeaderboard.userScope = scope == LeaderboardPlayerScopes.Friends ? UserScope.FriendsOnly : UserScope.Global;
		// Unity's Range takes a start and a count, so this asks for 25 entries from rank 1 on.
		socialLeaderboard.range = new UnityEngine.SocialPlatforms.Range(1, _scoresToLoad);

		socialLeaderboard.LoadScores(delegate(bool success)
		{
			// A failed board still counts as answered, so the load can finish, as Failed.
			if (!success)
			{
				LeaderboardLoaded(false);
				return;
			}

			IScore[] socialScores = socialLeaderboard.scores;
			string[] userIds = new string[socialScores.Length];

			for (int i = 0; i < socialScores.Length; i++)
			{
				userIds[i] = socialScores[i].userID;
			}

			// The scores carry no names: the aliases come with the players' profiles.
			Social.LoadUsers(userIds, delegate(IUserProfile[] profiles)
			{
				List<Score> scores = new List<Score>();

				foreach (IScore socialScore in socialScores)
				{
					Score score = new Score();
					score.rank = socialScore.rank;
					score.score = socialScore.value;
					score.formattedScore = socialScore.formattedValue;
					score.playerId = socialScore.userID;
					score.alias = GetAlias(profiles, socialScore.userID);
					score.leaderboard = leaderboard;
					score.scope = scope;
					scores.Add(score);
				}

				// Sorting by rank lets the lists read top-down and lets GetFriendScore find the
				// best-placed match.
				scores.Sort(delegate(Score a, Score b) { return a.rank.CompareTo(b.rank); });

				// Gives -1 when the service returns no score for the local player on this board.
				int rank = socialLeaderboard.localUserScore != null ? socialLeaderboard.localUserScore.rank : -1;

				if (scope == LeaderboardPlayerScopes.Friends)
				{
					// Each scope replaces its whole list, so if a board answers twice only the
					// latest answer is kept.
					_friendScores = scores;
					_friendRank = rank;
				}
				else
				{
					_globalScores = scores;
					_globalRank = rank;
				}

				LeaderboardLoaded(true);
			});
		});
	}

	/// <summary>
	/// A failure marks the whole load Failed at once, and Loaded is set only when the last board
	/// answers with nothing failed. For example, if the friends' board fails and the global one
	/// succeeds, the count goes 2 to 1 to 0 and the check on Loading keeps the state Failed.
	/// </summary>
	private void LeaderboardLoaded(bool success)
	{
		if (!success)
		{
			_scoreLoadState = ScoreLoadStates.Failed;
		}

		_leaderboardsLoading--;

		if (_leaderboardsLoading <= 0 && _scoreLoadState == ScoreLoadStates.Loading)
		{
			_scoreLoadState = ScoreLoadStates.Loaded;
		}
	}

	private static string GetAlias(IUserProfile[] profiles, string userId)
	{
		foreach (IUserProfile profile in profiles)
		{
			if (profile.id.Equals(userId))
			{
				return profile.userName;
			}
		}

		// The alias is empty when the loaded profiles do not include the player.
		return string.Empty;
	}

	private static string GetLeaderboardId(Leaderboards leaderboard)
	{
		switch (leaderboard)
		{
			case Leaderboards.Best_Score:	return GooglePlayConstants.leaderboardScore;
		}

		// Any board without an id here gives null.
		return null;
	}

	/// <summary>
	/// GooglePlayConstants lists the ids in another order than Achievements, so they are paired by
	/// name.
	/// </summary>
	private static string GetAchievementId(Achievements achievement)
	{
		switch (achievement)
		{
			case Achievements.Swing_5_Games:			return GooglePlayConstants.achievement5Games;
			case Achievements.Swing_100_Games:			return GooglePlayConstants.achievement100Games;
			case Achievements.Swing_1000_Games:			return GooglePlayConstants.achievement1000Games;
			case Achievements.Swing_100000_Landings:	return GooglePlayConstants.achievement100000Landings;
			case Achievements.Swing_10_Points:			return GooglePlayConstants.achievement10Points;
			case Achievements.Swing_20_Points:			return GooglePlayConstants.achievement20Points;
			case Achievements.Swing_30_Points:			return GooglePlayConstants.achievement30Points;
			case Achievements.Swing_40_Points:			return GooglePlayConstants.achievement40Points;
			case Achievements.Swing_50_Points:			return GooglePlayConstants.achievement50Points;
			case Achievements.Swing_100_Diamonds:		return GooglePlayConstants.achievement100Diamonds;
			case Achievements.Swing_1000_Diamonds:		return GooglePlayConstants.achievement1000Diamonds;
			case Achievements.Swing_10000_Diamonds:		return GooglePlayConstants.achievement10000Diamonds;
			case Achievements.Swing_Minus_100_Diamonds:	return null;
			case Achievements.Swing_10_Characters:		return GooglePlayConstants.achievement10Characters;
			case Achievements.Swing_20_Characters:		return GooglePlayConstants.achievement20Characters;
			case Achievements.Swing_30_Characters:		return GooglePlayConstants.achievement30Characters;
			case Achievements.Swing_Whoops:				return GooglePlayConstants.achievementWhoops;
		}

		// Any value the switch does not list also gives null, which ReportAchievement skips just
		// as it skips Swing_Minus_100_Diamonds.
		return null;
	}
}
