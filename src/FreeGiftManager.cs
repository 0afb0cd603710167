/// <summary>
/// Tracks a timed free gift as a lazily created singleton and persists its public state as JSON
/// under the "FreeGift" key through SavedData, with DateTime values handled by DateTimeConverter.
/// Load, Reset and Save all work on the static _instance, not on the object they are called on.
/// GiftOpened counts the claim, schedules the next gift with a delay that grows with the count,
/// moves to Waiting and saves. Update moves Waiting to ReadyForOpening once that time has passed.
/// ShouldTimeBeDisplayed and TimeDisplayed throttle how often the remaining wait is shown. Every
/// time reading comes from UnbiasedTime.Instance.Now().
/// </summary>
public class FreeGiftManager
{
	private const string _key	= "FreeGift";

	/// <summary>
	/// Load and Reset replace the object returned here, so callers should read instance again
	/// rather than hold an earlier reference.
	/// </summary>
	public static FreeGiftManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new FreeGiftManager();
			}

			return _instance;
		} 
	}

	public FreeGiftStates state;
	public int nrOfGiftsClaimed;
	public System.DateTime nextGiftTime;
	public bool currentGiftHasBeenOffered;
	public bool notificationsSet;
	/// <summary>
	/// A far-past default makes the wait time eligible for display the first time it is checked.
	/// </summary>
	public System.DateTime lastTimeTheWaitTimeWasDisplayed = new System.DateTime(2001, 1, 1, 0, 0, 0, 0);

	private static FreeGiftManager _instance;
	
	public FreeGiftManager()
	{
	}

	public void Load()
	{
		SavedData savedData = SavedData.Load(_key);

		if (savedData != null)
		{
			try
			{
				JsonFx.Json.JsonReaderSettings settings = new JsonFx.Json.JsonReaderSettings();
				settings.AddTypeConverter(new DateTimeConverter());

				var reader = new JsonFx.Json.JsonReader(savedData.decryptedData, settings);
				// A successful parse replaces the singleton; a parse failure is logged and falls
				// back to defaults, the same as when nothing is saved.
				_instance = reader.Deserialize<FreeGiftManager>();
			}
			catch (System.Exception e)
			{
				UnityEngine.Debug.Log("" + e);
				_instance = new FreeGiftManager();
			}
		}
		else
		{
			_instance = new FreeGiftManager();
		}
		
	}
	
	public void Save()
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();

		JsonFx.Json.JsonWriterSettings settings = new JsonFx.Json.JsonWriterSettings();
		settings.AddTypeConverter(new DateTimeConverter());

		var writer = new JsonFx.Json.JsonWriter(builder, settings);
		// Writes the singleton, not this, so calling Save on an old reference persists the current
		// instance.
		writer.Write(_instance);
		
		SavedData.Save(builder.ToString(), _key);
	}

	public void Reset()
	{
		_instance = new FreeGiftManager();
		Save();
	}

	private void ResetAppBadgeIcon()
	{
	}

	public void SetupNotifications()
	{
		if (!Settings.instance.remindersOn)
		{
			return;
		}
	}

	public void AskForNotificationPermission()
	{
	}

	public void ClearNotifications()
	{
	}

	public double GetSecondsUntilNextGift()
	{
		// Negative remaining time is clamped to 0, so a gift that is already due reads as 0:00:00.
		double secondsUntilNextGift = (nextGiftTime - UnbiasedTime.Instance.Now()).TotalSeconds;

		if (secondsUntilNextGift < 0)
		{
			secondsUntilNextGift = 0;
		}

		return secondsUntilNextGift;
	}

	public string GetTimeUntilNextGift()
	{
		double secondsUntilNextGift = GetSecondsUntilNextGift();
		
		System.TimeSpan ts = System.TimeSpan.FromSeconds(secondsUntilNextGift);

		// Formats hours, then two-digit minutes and seconds; for example, 3725 s gives "1:02:05".
		return string.Format("{0:D1}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
	}

	private void SetNextGiftTime()
	{
		nextGiftTime = UnbiasedTime.Instance.Now();

		// GiftOpened increments the count before calling here, so the first claim sees 1 and waits
		// 2 minutes, the second waits 5, and the seventh and later wait 6 hours.
		switch (nrOfGiftsClaimed)
		{
			case 0:
			case 1:
				nextGiftTime = nextGiftTime.AddMinutes(2);
				break;

			case 2:
				nextGiftTime = nextGiftTime.AddMinutes(5);
				break;

			case 3:
				nextGiftTime = nextGiftTime.AddMinutes(30);
				break;

			case 4:
				nextGiftTime = nextGiftTime.AddHours(1);
				break;

			case 5:
				nextGiftTime = nextGiftTime.AddHours(2);
				break;

			case 6:
				nextGiftTime = nextGiftTime.AddHours(3);
				break;

			default:
				nextGiftTime = nextGiftTime.AddHours(6);
				break;
		}
	}

	public int GetGiftAmount()
	{
		if (nrOfGiftsClaimed == 0)
		{
			// The very first gift is a fixed 100.
			return 100;
		}

		int rand = NMRandom.Int(1000);

		// Rare rolls are checked first: below 1 gives 250 and below 10 gives 100. After that, a
		// balance of 200 or more takes precedence over the unlocked-character check.
		if (rand < 1)
		{
			return 250;
		}
		
		if (rand < 10)
		{
			return 100;
		}

		if (Stats.instance.diamondsBalance >= 200)
		{
			return 15 + NMRandom.Int(3) * 5;
		}

		if (CharacterData.instance.CountUnlockedCharacters() <= 5)
		{
			return 35 + NMRandom.Int(9) * 5;
		}

		return 25 + NMRandom.Int(6) * 5;
	}

	public void GiftOpened()
	{
		nrOfGiftsClaimed++;
		SetNextGiftTime();

		// Backdating by 15 minutes (900 s) clears all three thresholds in ShouldTimeBeDisplayed,
		// so the new wait can be shown at once.
		lastTimeTheWaitTimeWasDisplayed = UnbiasedTime.Instance.Now().AddMinutes(-15);

		state = FreeGiftStates.Waiting;
		currentGiftHasBeenOffered = false;

		ResetAppBadgeIcon();

		Save();
	}

	public void TimeDisplayed()
	{
		lastTimeTheWaitTimeWasDisplayed = UnbiasedTime.Instance.Now();
		Save();
	}

	public bool ShouldTimeBeDisplayed()
	{
		if (state == FreeGiftStates.ReadyForOpening)
		{
			return false;
		}

		double secondsUntilNextGift = (nextGiftTime - UnbiasedTime.Instance.Now()).TotalSeconds;

		if (secondsUntilNextGift <= 0)
		{
			return false;
		}

		double secondsSinceTimeWasLastDisplayed = (UnbiasedTime.Instance.Now() - lastTimeTheWaitTimeWasDisplayed).TotalSeconds;

		// The more time remains, the less often it is shown: with over an hour left, every 5
		// minutes; with over 10 minutes, every 3; otherwise every 30 seconds.
		if (secondsUntilNextGift > 3600)
		{
			return secondsSinceTimeWasLastDisplayed >= 300;
		}
		else if (secondsUntilNextGift > 600)
		{
			return secondsSinceTimeWasLastDisplayed >= 180;
		}

		return secondsSinceTimeWasLastDisplayed >= 30;
	}

	public void Update()
	{
		// Only Waiting moves on by itself; ReadyForOpening stays until GiftOpened resets it to
		// Waiting.
		switch (state)
		{
			case FreeGiftStates.Waiting:
				{
					double secondsUntilNextGift = (nextGiftTime - UnbiasedTime.Instance.Now()).TotalSeconds;
	
					if (secondsUntilNextGift <= 0)
					{
						state = FreeGiftStates.ReadyForOpening;
					}
				}
				break;
		}
	}
}
