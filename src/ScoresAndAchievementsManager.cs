using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One leaderboard entry, as held in the friend and global lists.
/// </summary>
public class Score
{
	public int rank;
    public long score;
    public string formattedScore;
	public string alias;
	public string playerId;		
	public Leaderboards leaderboard;
	public LeaderboardPlayerScopes scope;
}

/// <summary>
/// this script will manage our higher scores and achievements so we don't have multiple instances calling it at once.
/// also helps to keep it all in one place.
/// </summary>
public class ScoresAndAchievementsManager
{
	public static ScoresAndAchievementsManager instance
	{
		get
		{
			if (_instance == null)
			{
				// The instance is always the Google Play subclass; the virtual methods here are
				// defaults it may override.
				_instance = new ScoresAndAchievementsManagerGooglePlay();
			}

			return _instance;
		}
	}

    public bool connected
	{
		get
		{
			return _connected;
		}
	}

    public Texture2D localPlayerPhoto
    {
        get
        {
            return _localPlayerPhoto;
        }
    }

    public string localPlayerId
    {
	    get
	    {
		    return _localPlayerId;
	    }
    }

	public bool achievementsSupported
	{
        get
        {
            return _achievementsSupported;
        }
	}

	public bool leaderboardsSupported 
	{
		get 
		{
            return _leaderboardsSupported;
		}
    }
	
	public bool profilePhotosSupported
	{
        get
        {
            return _profilePhotosSupported;
        }
    }

    public ScoreLoadStates scoreLoadState
	{
		get
		{
			return _scoreLoadState;
		}
	}

	public 	ScorePostStates scorePostState
	{
		get
		{
			return _scorePostState;
		}
	}
	
	public List<Score> friendScores
	{
		get
		{
			return _friendScores;
		}
	}

    public List<Score> globalScores
	{
		get
		{
			return _globalScores;
		}
	}

	public int friendRank
	{
		get
		{
			return _friendRank;
		}
	}

	public int globalRank
	{
		get
		{
			return _globalRank;
		}
	}

	private static ScoresAndAchievementsManager _instance = null;
	/// <summary>
	/// Everything reads as disconnected and unsupported until a subclass changes these fields.
	/// </summary>
	protected ScoresAndAchievementsManager()
	{
        // check to see if we're connected + leaderboards are supported
		_connected = false;
		_achievementsSupported = false;
		_leaderboardsSupported = false;
        _profilePhotosSupported = false;
		
		// no loading is in process			
		_scoreLoadState = ScoreLoadStates.None;
        _scorePostState = ScorePostStates.None;
	}

	public virtual void Start()
	{
	}

    public virtual void Stop()
	{
	}

    public virtual void Connect ()
	{
		// subclasses override.
	}

	public virtual void ReportAchievement (Achievements achievement, float progress)
	{
		// subclasses override.
	}

	public virtual void ResetAchievements ()
	{
		// subclasses override.
	}

	public virtual void ReportScore (long score, Leaderboards leaderboard)
	{
		// subclasses override.
	}

    public virtual void LoadScores(bool force=false)
	{
		// subclasses override.
	}

    public virtual void LoadScoresForLocalPlayer()
    {
        // subclasses override.
    }

    public virtual void LoadPlayerData(string playerId)
    {
        // subclasses override.
    }
	
	public virtual Texture GetProfilePhotoTexture(string playerId)
	{
		return null;
	}

	/// <summary>
	/// Matches start &lt; score &lt;= end and skips the local player. Friend scores are searched
	/// before global ones, and the first hit is returned after its player data is requested.
	/// Example: start 100, end 200 accepts 101 through 200.
	/// </summary>
	public virtual Score GetScoreInRange(Leaderboards leaderboard, int start, int end)
	{
		// check your facebook friends
		for (int i = 0; i < friendScores.Count; i++)
		{
			Score score = friendScores[i];
			if ( score.score > start && score.score <= end && !score.playerId.Equals(_localPlayerId))
			{
				instance.LoadPlayerData(score.playerId);
				return score;
			}
		}

		// check your google + friends
		for (int i = 0; i < globalScores.Count; i++)
		{
			Score score = globalScores[i];
			if (score.score > start && score.score <= end && !score.playerId.Equals (_localPlayerId))
			{
				instance.LoadPlayerData(score.playerId);
				return score;
			}
		}
		
		// no score in this range found.
		return null;
	}
	
	/// <summary>
	/// gets the score for a FB friend at the specified rank. Returns null if no friend exists at that rank.
	/// </summary>	
	public virtual Score GetFriendScore(int value)
	{
		// subclasses override
		return null;
	}

	/// <summary>
	/// Any scope other than Friends reads the global rank; both ranks are -1 until a subclass
	/// stores one.
	/// </summary>
	public virtual int GetRank(Leaderboards leaderboard, LeaderboardPlayerScopes playerScope)
	{
		if (playerScope == LeaderboardPlayerScopes.Friends)
		{
			return _friendRank;
		}
		else
		{
			return _globalRank;
		}
	}
	
	public virtual int GetScoreCount(Leaderboards leaderboard, LeaderboardPlayerScopes playerScope)
	{
		if (playerScope == LeaderboardPlayerScopes.Friends)
		{
			return friendScores.Count;
		}
		else
		{
			return globalScores.Count;
		} 
	}

	/// <summary>
	/// Takes the rank of the last entry, so it relies on the list being in rank order; returns 0
	/// when the list is empty.
	/// </summary>
	public virtual int GetLowestRank(Leaderboards leaderboard, LeaderboardPlayerScopes playerScope)
	{
		if (playerScope == LeaderboardPlayerScopes.Friends)
		{
			if (friendScores.Count > 0)
				return friendScores[friendScores.Count - 1].rank;
			else
				return 0;
		}
		else
		{
			if (globalScores.Count > 0)
				return globalScores[globalScores.Count - 1].rank;
			else
				return 0;
		}
	}
	
	public virtual Score GetScore(Leaderboards leaderboard, LeaderboardPlayerScopes playerScope, int rank)
	{
		List<Score> scores = playerScope == LeaderboardPlayerScopes.Friends ? friendScores : globalScores;
		
		// if there are scores in this category
		if (scores.Count > 0)
		{
			// get index to retrieve: the first entry holds scores[0].rank
			int index = rank - scores[0].rank;
			
			// if it's a valid index
			if (index >= 0 && index < scores.Count)
			{
				// instantiate and fill out the score object
				return scores[index];
			}
		}
		
		// Null when the list is empty or the rank falls outside the loaded entries.
		return null;
	}

	public virtual void ShowLeaderboard(Leaderboards leaderboard)
	{
		// subclasses override.
	}
	
	public virtual void ShowAchievements ()
	{
		// subclasses override.
	}

	public virtual void SignOut()
	{
		// subclasses override.
	}


	protected bool _connected;
	protected UnityEngine.Texture2D _localPlayerPhoto;
	protected string _localPlayerId;
	protected bool _achievementsSupported;
	protected bool _leaderboardsSupported;
    protected bool _profilePhotosSupported;
	protected ScoreLoadStates _scoreLoadState;
	protected ScorePostStates _scorePostState;

	/// <summary>
	/// The lists start empty, so Count can be read before any scores are loaded.
	/// </summary>
	protected List<Score> _localScores = new List<Score>();
	protected List<Score> _friendScores = new List<Score>();
	protected List<Score> _globalScores = new List<Score>();
	protected int _friendRank = -1;
	protected int _globalRank = -1;
}
