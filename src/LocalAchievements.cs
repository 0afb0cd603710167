using System;
using UnityEngine;

/// <summary>
/// Works out each achievement's progress (0 to 100) from Stats and CharacterData.
/// </summary>
public class LocalAchievements
{
	public static LocalAchievements instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new LocalAchievements();
			}

			return _instance;
		}
	}

	private static LocalAchievements _instance;

	/// <summary>
	/// Reports the progress of each achievement to the score service; those not started yet only
	/// when reportUnstarted is set.
	/// </summary>
	public void Check(bool reportUnstarted)
	{
		foreach (Achievements achievement in Enum.GetValues(typeof(Achievements)))
		{
			float progress = GetProgress(achievement);

			if (progress > 0 || reportUnstarted)
			{
				ScoresAndAchievementsManager.instance.ReportAchievement(achievement, progress);
			}
		}
	}

	/// <summary>
	/// The share of the achievements earned, 0 to 100.
	/// </summary>
	public float CalcCompletion()
	{
		Array achievements = Enum.GetValues(typeof(Achievements));
		int earned = 0;

		foreach (Achievements achievement in achievements)
		{
			if (GetProgress(achievement) >= 100)
			{
				earned++;
			}
		}

		return earned * 100f / achievements.Length;
	}

	public float GetProgress(Achievements achievement)
	{
		Stats stats = Stats.instance;

		switch (achievement)
		{
			case Achievements.Swing_5_Games:			return Progress(stats.gamesPlayed, 5);
			case Achievements.Swing_100_Games:			return Progress(stats.gamesPlayed, 100);
			case Achievements.Swing_1000_Games:			return Progress(stats.gamesPlayed, 1000);
			// Stats keeps no landing count; every point is a landing, so the points of all games count.
			case Achievements.Swing_100000_Landings:	return Progress(stats.scoreTotal, 100000);
			case Achievements.Swing_10_Points:			return Progress(stats.scoreRecord, 10);
			case Achievements.Swing_20_Points:			return Progress(stats.scoreRecord, 20);
			case Achievements.Swing_30_Points:			return Progress(stats.scoreRecord, 30);
			case Achievements.Swing_40_Points:			return Progress(stats.scoreRecord, 40);
			case Achievements.Swing_50_Points:			return Progress(stats.scoreRecord, 50);
			case Achievements.Swing_100_Diamonds:		return Progress(stats.diamondsCollectedTotal, 100);
			case Achievements.Swing_1000_Diamonds:		return Progress(stats.diamondsCollectedTotal, 1000);
			case Achievements.Swing_10000_Diamonds:		return Progress(stats.diamondsCollectedTotal, 10000);
			case Achievements.Swing_Minus_100_Diamonds:	return Progress(stats.diamondsLostTotal, 100);
			case Achievements.Swing_10_Characters:		return Progress(CharacterData.instance.CountUnlockedCharacters(), 10);
			case Achievements.Swing_20_Characters:		return Progress(CharacterData.instance.CountUnlockedCharacters(), 20);
			case Achievements.Swing_30_Characters:		return Progress(CharacterData.instance.CountUnlockedCharacters(), 30);
			case Achievements.Swing_Whoops:				return Progress(stats.walkedOffBackTotal, 1);
		}

		return 0;
	}

	private static float Progress(int value, int target)
	{
		return Mathf.Clamp(value * 100f / target, 0f, 100f);
	}
}
