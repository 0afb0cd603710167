// Stand-in for Unity's Social API (UnityEngine.Social and the UnityEngine.SocialPlatforms
// interfaces) as the Google Play games plug-in serves it on a phone: sign-in, scores, achievements
// and the service's own views. Callbacks run at once.
// - SWING_PLAYER (environment) names the signed-in player: its value is the alias, the id is
//   "local". Unset or empty, sign-in is refused and nothing is kept or shown.
// - Once signed in, reported scores (the best per leaderboard id) and achievement progress (the
//   highest per achievement id) are kept in PlayerPrefs under "Social.Scores" and
//   "Social.Achievements" ("id=value;id=value").
// - SWING_SCORES (environment) names a file of other players' scores, one a line
//   "id,alias,score,friend" (friend: true or false; # starts a comment line). Every leaderboard
//   holds them beside the local player's best, in rank order (highest score first).
// - Each report, each sign-in and each view prints lines starting "Social:".
// - EngineHost.Resetting drops the signed-in state.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine.SocialPlatforms
{
	public enum UserScope
	{
		Global,
		FriendsOnly
	}

	public struct Range
	{
		public int from;
		public int count;

		public Range(int fromValue, int valueCount)
		{
			from = fromValue;
			count = valueCount;
		}
	}

	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}

	public interface IScore
	{
		long value { get; }
		string userID { get; }
		int rank { get; }
		string formattedValue { get; }
	}

	public interface ILeaderboard
	{
		string id { get; set; }
		UserScope userScope { get; set; }
		Range range { get; set; }
		IScore[] scores { get; }
		IScore localUserScore { get; }
		void LoadScores(Action<bool> callback);
	}
}

namespace UnityEngine.SocialPlatforms.Impl
{
	public class UserProfile : IUserProfile
	{
		public UserProfile(string id, string userName)
		{
			this.id = id;
			this.userName = userName;
		}

		public string id { get; private set; }
		public string userName { get; private set; }
	}

	public class LocalUser : ILocalUser
	{
		public string id { get; private set; }
		public string userName { get; private set; }
		public bool authenticated { get; private set; }

		public void Authenticate(Action<bool> callback)
		{
			string player = Environment.GetEnvironmentVariable(Social.PlayerVariable);

			if (string.IsNullOrEmpty(player))
			{
				SignOut();
				Debug.Log("Social: sign-in refused, no signed-in player (" + Social.PlayerVariable + " is not set)");
			}
			else
			{
				id = Social.LocalPlayerId;
				userName = player;
				authenticated = true;
				Debug.Log("Social: signed in as " + userName);
			}

			if (callback != null)
			{
				callback(authenticated);
			}
		}

		internal void SignOut()
		{
			id = null;
			userName = null;
			authenticated = false;
		}
	}

	public class Score : IScore
	{
		public Score(long value, string userID, int rank)
		{
			this.value = value;
			this.userID = userID;
			this.rank = rank;
		}

		public long value { get; private set; }
		public string userID { get; private set; }
		public int rank { get; private set; }

		public string formattedValue
		{
			get { return value.ToString("#,##0", CultureInfo.InvariantCulture); }
		}
	}

	public class Leaderboard : ILeaderboard
	{
		public Leaderboard()
		{
			range = new Range(1, 10);
			scores = new IScore[0];
		}

		public string id { get; set; }
		public UserScope userScope { get; set; }
		public Range range { get; set; }
		public IScore[] scores { get; private set; }
		public IScore localUserScore { get; private set; }

		public void LoadScores(Action<bool> callback)
		{
			if (!Social.localUser.authenticated)
			{
				if (callback != null)
				{
					callback(false);
				}

				return;
			}

			List<Social.Entry> entries = Social.GetRanking(id, userScope == UserScope.FriendsOnly);
			List<IScore> loaded = new List<IScore>();
			localUserScore = null;

			for (int i = 0; i < entries.Count; i++)
			{
				Score score = new Score(entries[i].score, entries[i].id, i + 1);

				if (score.rank >= range.from && score.rank < range.from + range.count)
				{
					loaded.Add(score);
				}

				if (entries[i].id.Equals(Social.localUser.id))
				{
					localUserScore = score;
				}
			}

			scores = loaded.ToArray();

			if (callback != null)
			{
				callback(true);
			}
		}
	}
}

namespace UnityEngine
{
	public static class Social
	{
		internal const string PlayerVariable = "SWING_PLAYER";
		internal const string ScoresVariable = "SWING_SCORES";
		internal const string LocalPlayerId = "local";

		private const string _scoresKey = "Social.Scores";
		private const string _achievementsKey = "Social.Achievements";

		private static LocalUser _localUser = new LocalUser();
		private static HashSet<string> _reportedLines = new HashSet<string>();

		internal class Entry
		{
			public string id;
			public string alias;
			public long score;
			public bool friend;
		}

		static Social()
		{
			EngineHost.Resetting += DropSignIn;
		}

		public static ILocalUser localUser
		{
			get { return _localUser; }
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			bool posted = _localUser.authenticated;

			if (posted)
			{
				string best = KeepBest(_scoresKey, board, score, score.ToString(CultureInfo.InvariantCulture));
				Debug.Log("Social: ReportScore " + score + " to " + board + " (best " + best + ")");
			}
			else
			{
				Debug.Log("Social: ReportScore " + score + " to " + board + " refused, not signed in");
			}

			if (callback != null)
			{
				callback(posted);
			}
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			bool posted = _localUser.authenticated;

			if (posted)
			{
				KeepBest(_achievementsKey, achievementID, progress, progress.ToString("R", CultureInfo.InvariantCulture));
				Debug.Log("Social: ReportProgress " + achievementID + " " + progress.ToString("0.#", CultureInfo.InvariantCulture) + "%");
			}
			else
			{
				Debug.Log("Social: ReportProgress " + achievementID + " refused, not signed in");
			}

			if (callback != null)
			{
				callback(posted);
			}
		}

		public static ILeaderboard CreateLeaderboard()
		{
			return new Leaderboard();
		}

		/// <summary>
		/// Profiles of the ids known to the service (the local player and the scores file's players).
		/// </summary>
		public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
		{
			List<IUserProfile> profiles = new List<IUserProfile>();

			if (_localUser.authenticated)
			{
				List<Entry> others = ReadOtherPlayers();

				foreach (string userID in userIDs)
				{
					if (userID.Equals(_localUser.id))
					{
						profiles.Add(new UserProfile(_localUser.id, _localUser.userName));
						continue;
					}

					Entry entry = others.FirstOrDefault(e => e.id.Equals(userID));

					if (entry != null)
					{
						profiles.Add(new UserProfile(entry.id, entry.alias));
					}
				}
			}

			if (callback != null)
			{
				callback(profiles.ToArray());
			}
		}

		public static void ShowLeaderboardUI()
		{
			if (!_localUser.authenticated)
			{
				Debug.Log("Social: leaderboards not shown, not signed in");
				return;
			}

			List<string> boards = ReadStore(_scoresKey).Keys.ToList();

			if (boards.Count == 0)
			{
				// Nothing reported yet: the other players' scores alone.
				boards.Add(null);
			}

			foreach (string board in boards)
			{
				Debug.Log("Social: leaderboard " + (board ?? "(no score of yours yet)"));

				List<Entry> entries = GetRanking(board, false);

				for (int i = 0; i < entries.Count; i++)
				{
					string note = entries[i].id.Equals(_localUser.id) ? " (you)" : entries[i].friend ? " (friend)" : "";
					Debug.Log("Social:   " + (i + 1) + ". " + entries[i].alias + " " + entries[i].score + note);
				}
			}
		}

		public static void ShowAchievementsUI()
		{
			if (!_localUser.authenticated)
			{
				Debug.Log("Social: achievements not shown, not signed in");
				return;
			}

			Dictionary<string, string> achievements = ReadStore(_achievementsKey);

			Debug.Log("Social: achievements (" + achievements.Count + " reported)");

			foreach (KeyValuePair<string, string> achievement in achievements)
			{
				double progress = double.Parse(achievement.Value, CultureInfo.InvariantCulture);
				string note = progress >= 100 ? " (earned)" : "";
				Debug.Log("Social:   " + achievement.Key + " " + progress.ToString("0.#", CultureInfo.InvariantCulture) + "%" + note);
			}
		}

		/// <summary>
		/// A leaderboard's entries, highest score first: the other players (only friends when
		/// friendsOnly) and the local player's best on that board. Ties keep the others first.
		/// </summary>
		internal static List<Entry> GetRanking(string board, bool friendsOnly)
		{
			List<Entry> entries = new List<Entry>();

			foreach (Entry entry in ReadOtherPlayers())
			{
				if (!entry.id.Equals(_localUser.id) && (entry.friend || !friendsOnly))
				{
					entries.Add(entry);
				}
			}

			string saved;

			if (board != null && ReadStore(_scoresKey).TryGetValue(board, out saved))
			{
				Entry local = new Entry();
				local.id = _localUser.id;
				local.alias = _localUser.userName;
				local.score = long.Parse(saved, CultureInfo.InvariantCulture);
				local.friend = true;
				entries.Add(local);
			}

			return entries.OrderByDescending(e => e.score).ToList();
		}

		private static List<Entry> ReadOtherPlayers()
		{
			List<Entry> entries = new List<Entry>();
			string path = Environment.GetEnvironmentVariable(ScoresVariable);

			if (string.IsNullOrEmpty(path) || !File.Exists(path))
			{
				return entries;
			}

			foreach (string rawLine in File.ReadAllLines(path))
			{
				string line = rawLine.Trim();

				if (line.Length == 0 || line.StartsWith("#"))
				{
					continue;
				}

				string[] fields = line.Split(',');
				Entry entry = new Entry();

				if (fields.Length != 4
					|| !long.TryParse(fields[2].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out entry.score)
					|| !bool.TryParse(fields[3].Trim(), out entry.friend))
				{
					// Said once per line, not on every read.
					if (_reportedLines.Add(path + "\n" + line))
					{
						Debug.Log("Social: skipped line of " + path + " (not \"id,alias,score,friend\"): " + line);
					}
					continue;
				}

				entry.id = fields[0].Trim();
				entry.alias = fields[1].Trim();
				entries.Add(entry);
			}

			return entries;
		}

		/// <summary>
		/// Saves text under id in the store unless a higher value is saved there; returns what is saved.
		/// </summary>
		private static string KeepBest(string key, string id, double value, string text)
		{
			Dictionary<string, string> store = ReadStore(key);
			string saved;

			if (!store.TryGetValue(id, out saved) || double.Parse(saved, CultureInfo.InvariantCulture) < value)
			{
				store[id] = text;
				WriteStore(key, store);
			}

			return store[id];
		}

		private static Dictionary<string, string> ReadStore(string key)
		{
			Dictionary<string, string> store = new Dictionary<string, string>();

			if (!PlayerPrefs.HasKey(key))
			{
				return store;
			}

			foreach (string pair in PlayerPrefs.GetString(key).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int separator = pair.LastIndexOf('=');

				if (separator > 0)
				{
					store[pair.Substring(0, separator)] = pair.Substring(separator + 1);
				}
			}

			return store;
		}

		private static void WriteStore(string key, Dictionary<string, string> store)
		{
			PlayerPrefs.SetString(key, string.Join(";", store.Select(pair => pair.Key + "=" + pair.Value)));
			PlayerPrefs.Save();
		}

		private static void DropSignIn()
		{
			_localUser.SignOut();
			_reportedLines.Clear();
		}
	}
}
