using UnityEngine;
using System;
using System.Text;
using JsonFx.Json;

/// <summary> singleton class, holds data such as the player's high score, games played, money balance, etc...
/// automatically loads and saves to a JSON file </summary>
public class Stats
{
	/// <summary>
	/// Created empty on first access. Saved values only arrive once Load runs, and Load swaps in a
	/// new object, so don't keep the returned reference across Load or Reset.
	/// </summary>
	static public Stats instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new Stats();
			}
		
			return _instance;
		}
	}
	
	#region private static variables
	
	/// <summary> name of the file where the data is saved </summary>
	private const string _key = "Stats";
	
	/// <summary> singleton instance </summary>
	private static Stats _instance;
	
	
	#endregion
	
	// stats
	public bool 	skipNextSessionReset		= false;
	public int 		gamesPlayed;
	public int		nextIncentivizedAdCount		= 4;
	public int 		nextInterstitialAdCount 	= 5;
	public int		ignoredUnlockButtons;
	
	public int		scoreGame;
	public int		scoreGamePerfectRecord;
	public int		scoreLast;
	public int		scorePrevious;
	public int		scoreRecord;
	public int		scoreRecordPrevious;
	public int		scoreSessionRecord;
	public int		scoreSessionRecordPrevious;
	public int		scoreDailyRecord;
	public int		scoreDailyRecordPrevious;
	public double 	scoreAverage = 0;
	public int 		scoreAverageCount;
	public int 		scoreTotal;
	public int 		scoreFailedToReport;
	public int		diamondsBalance;
	public int		diamondsCollectedGame;
	public int		diamondsCollectedRecord;
	public int		diamondsCollectedTotal;
	public int		diamondsLostTotal;
	public int		walkedOffBackTotal;
	public DateTime lastPlayedDate;
	public int[]	recentScores = new int[12];
	public int		recentScoreIdx = 0;
	public int		freeGiftsClaimed;
	public int		incenticizedAdsWatched;
	public bool		facebookButtonNeeded;
	public bool		rateButtonNeeded;
	public bool		unlockButtonNeeded;
	public int		lastToGoDisplayedAt;

    /// <summary>
    /// Starts at -1 until a rank is stored.
    /// </summary>
    public int      lastReportedGlobalRank = -1;
	public int      lastReportedFriendRank = -1;


    #region public methods

    public Stats()
	{
	}
	
	/// <summary>
	/// Loads the Stats from JSON.
	/// </summary>
	public void Load()
	{	
		SavedData savedData = SavedData.Load(_key);
		
		if (savedData != null)
		{
			try
			{
				
				var settings = new JsonReaderSettings();
				settings.AddTypeConverter(new DateTimeConverter());
				JsonReader reader = new JsonReader(savedData.decryptedData, settings);
				// Deserializing replaces the singleton rather than filling this object. The
				// DateTimeConverter must match the one Save uses, or lastPlayedDate will not
				// round-trip.
				_instance = reader.Deserialize<Stats>();
			}
			catch (Exception e)
			{
				// Unreadable or corrupt data falls back to defaults, so the saved stats are
				// dropped and overwritten on the next Save.
				_instance = new Stats();
			}
		}
		else
		{
			_instance = new Stats();
		}
		
		
		// Both checks work on the newly loaded singleton, which has already replaced the previous
		// one.
		CheckDailyRecord();
		ResetSessionRecord();
	}
	
	/// <summary>
	/// Saves the Stats to JSON.
	/// </summary>
	public void Save()
	{
		StringBuilder builder = new StringBuilder();
		var settings = new JsonWriterSettings();
		settings.AddTypeConverter(new DateTimeConverter());
		JsonWriter writer = new JsonWriter(builder, settings);
		
		// Writes the singleton, not this, so calling Save on an outdated reference still stores
		// the current data.
		writer.Write(_instance);

        SavedData.Save(builder.ToString(), _key);
	}
	
	/// <summary>
	/// resets all the stats to their default
	/// </summary>
	public void Reset()
	{
		// This object keeps its old values; only the new singleton is reset and saved.
		_instance = new Stats();
		this.Save ();
	}
	
	/// <summary>
	/// call this when a new game is started to reset the current per game stats
	/// </summary>
	public void ResetForNewGame()
	{
		this.scoreGame				= 0;
		
		this.diamondsCollectedGame	= 0;
		
		// reset the prev score to the current last score.
		if (this.scoreLast > 0)
			this.scorePrevious = this.scoreLast;

		
		// reset the previous records to be the current records.
		if (this.scoreRecord > 0)
			this.scoreRecordPrevious = this.scoreRecord;

		
		// Previous values are copied only when positive, so a zeroed session or daily record
		// leaves the earlier previous value in place.
		if (this.scoreSessionRecord > 0)
			this.scoreSessionRecordPrevious = this.scoreSessionRecord;

		
		if (this.scoreDailyRecord > 0)
			this.scoreDailyRecordPrevious = this.scoreDailyRecord;
		
		// perform checks
		this.CheckDailyRecord();
		
		instance.Save();
	}
	
	/// <summary>
	/// sesson record is reset when the app is restarted
	/// </summary>
	public void ResetSessionRecord()
	{
		if (!_instance.skipNextSessionReset)
		{
			_instance.scoreSessionRecord = 0;
			_instance.scoreSessionRecordPrevious = 0;
		}

		// The flag skips a single reset and is cleared either way.
		_instance.skipNextSessionReset = false;
	}
	
	/// <summary>
	/// the daily record is automatically reset if we're in a new day
	/// </summary>
	public void CheckDailyRecord()
	{
		// get today's date
		DateTime today = System.DateTime.Today;
		
		// the daily record is reset everytime we start a new day
		if (today.Date != _instance.lastPlayedDate)
		{
			// lastPlayedDate holds Today at midnight, so the dates stay equal for the rest of the
			// same local day. A default DateTime never matches, so the first run resets.
			_instance.scoreDailyRecord = 0;
			_instance.scoreDailyRecordPrevious = 0;
		}
		
		// remember this date for the next time we might play
		_instance.lastPlayedDate = today;
	}
	
	/// <summary>
	/// updates the game average based on the score for the current game
	/// </summary>
	public void UpdateAverage()
	{
		// keep track of how many games we've played
		scoreAverageCount += 1;

		// scoreAverage = scoreAverage + (currentData - scoreAverage) / n;
		scoreAverage += ((double) scoreLast - scoreAverage) / (double) scoreAverageCount;
	}
	
	/// <summary>
	/// updates all the records based on the current score & diamonds collected
	/// </summary>
	public void UpdateRecords()
	{
		// update the total score in case we need a team score.
		this.scoreTotal += scoreLast;
		
		// check to see if we beat the record
		if (this.scoreLast > this.scoreRecord)
		{
			this.scoreRecord = this.scoreLast;
		}
		
		// check to see if we beat the daily record
		if (this.scoreLast > this.scoreDailyRecord)
		{
			this.scoreDailyRecord = this.scoreLast;
		}
		
		// check to see if we beat the current session record
		if (this.scoreLast > this.scoreSessionRecord)
		{
			this.scoreSessionRecord = this.scoreLast;
		}
		
		// check to see if we beat the diamonds collected record
		if (this.diamondsCollectedGame > this.diamondsCollectedRecord)
		{
			this.diamondsCollectedRecord = this.diamondsCollectedGame;
		}
		
		// Once all 12 slots are filled, recentScoreIdx stays at 12 and the window slides: the
		// oldest score at index 0 drops out and the newest goes last. After 13 games, slot 0 holds
		// game 2.
		if (recentScoreIdx >= recentScores.Length)
		{
			// need to shift stuff
			for (int i = 0; i < recentScores.Length - 1; i++)
			{
				recentScores[i] = recentScores[i + 1];
			}
			
			// add the new one to the end
			recentScores[recentScores.Length - 1] = scoreLast;
		}
		else
		{
			recentScores[recentScoreIdx++] = scoreLast;
		}
	}

	#endregion
	
	#region getters/setters

	/// <summary>
	/// gets the previous score recorded from the recent scores list, 0 if there are no scores
	/// </summary>	
	public int mostRecentScore
	{
		get
		{
			// Returns 0 before any game. Once the window is full the index stays at 12, so this
			// reads slot 11, the newest.
			return recentScoreIdx > 0 ? recentScores[recentScoreIdx - 1] : 0;
		}
	}

	#endregion
}
