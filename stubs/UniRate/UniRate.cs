// Stand-in for the UniRate rating-prompt plug-in: events are counted, and from the tenth on the prompt's
// title and message are printed once a run, if the handlers allow it. The user never declines here.
using System;
using UnityEngine;

public class UniRate
{
	public delegate bool ShouldUniRatePromptForRatingDelegate();

	private const int EventsUntilPrompt = 10;

	private static UniRate _instance;

	public string messageTitle = string.Empty;
	public string message = string.Empty;
	public string rateButtonLabel = string.Empty;
	public string cancelButtonLabel = string.Empty;
	public string remindButtonLabel = string.Empty;

	private int _eventCount;
	private bool _prompted;

	/// <summary>Every handler must return true for the prompt to show; with none it shows.</summary>
	public event ShouldUniRatePromptForRatingDelegate ShouldUniRatePromptForRating;

	static UniRate()
	{
		EngineHost.Resetting += delegate { _instance = null; };
	}

	public static UniRate Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new UniRate();
			}
			return _instance;
		}
	}

	public bool declinedThisVersion
	{
		get { return false; }
	}

	public void LogEvent(bool canPrompt)
	{
		_eventCount++;
		if(!canPrompt || _prompted || _eventCount < EventsUntilPrompt)
		{
			return;
		}
		if(ShouldUniRatePromptForRating != null)
		{
			foreach(ShouldUniRatePromptForRatingDelegate handler in ShouldUniRatePromptForRating.GetInvocationList())
			{
				if(!handler())
				{
					return;
				}
			}
		}
		_prompted = true;
		Console.WriteLine("Rate prompt: " + messageTitle + " / " + message);
	}
}
