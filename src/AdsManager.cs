/*
 * Wraps the Heyzap ad SDK and the UniRate rating prompt behind a lazily created singleton. On the
 * first OnEnable, Init starts Heyzap and fills UniRate's prompt text from TextManager. OnEnable
 * also subscribes the rating-permission callback, which OnDisable removes. Reward-ad gating
 * combines Stats counters with a two-second spacing check before asking Heyzap whether an ad is
 * ready, and listeners hear about results through the two events.
 */
using System;
using UnityEngine;

public class AdsManager
{
    /// <summary>
    /// Games that must be played before IncentivizedAdAvailable or ShowIncentivizedAd can return
    /// true; with 3, a player whose gamesPlayed is 2 is refused.
    /// </summary>
    private const int INTERSTITIALS_START_AFTER_GAME = 3;
    private static AdsManager _instance;
    public bool bannersActive;
    private bool _uniRatePromptAllowed;
    private DateTime _lastIncentivizedAdTime;

    public event AdsManagerHandler IncentivizedAdSucces;
    public event AdsManagerHandler IncentivizedAdFailed;

    public AdsManager()
    {
    }

    public void Init()
    {
        Heyzap.HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", 0);
        UniRate.Instance.messageTitle = TextManager.GetInstance().GetText("RATE_TITLE");
        UniRate.Instance.message = TextManager.GetInstance().GetText("RATE_MESSAGE");
        UniRate.Instance.rateButtonLabel = TextManager.GetInstance().GetText("RATE_BUTTON_RATE_SHORT");
        UniRate.Instance.cancelButtonLabel = TextManager.GetInstance().GetText("RATE_BUTTON_CANCEL_SHORT");
        UniRate.Instance.remindButtonLabel = TextManager.GetInstance().GetText("RATE_BUTTON_LATER_SHORT");
    }

    public void CreateBanner()
    {
    }

    public void DestroyBanner()
    {
        // Hide is called only while bannersActive is set, so repeated calls do nothing.
        if (!bannersActive)
        {
            return;
        }
            
        Heyzap.HZBannerAd.Hide();
        bannersActive = false;
    }

    public bool ShowInterstitial()
    {
        return false;
    }

    public void FetchIncentivizedAd()
    {
        Heyzap.HZIncentivizedAd.Fetch();
    }

    public bool IncentivizedAdAvailable()
    {
        if (Stats.instance.gamesPlayed < INTERSTITIALS_START_AFTER_GAME)
        {
            return false;
        }

        // A countdown above zero blocks the ad. When under two seconds have passed since
        // _lastIncentivizedAdTime, the countdown is set back to 1, so later checks keep failing
        // until it is lowered again.
        if (Stats.instance.nextIncentivizedAdCount <= 0)
        {
            if ((DateTime.Now - _lastIncentivizedAdTime).TotalSeconds >= 2)
            {
                if (Heyzap.HZIncentivizedAd.IsAvailable() == true)
                {
                    return true;
                }
            }
            else
            {
                Stats.instance.nextIncentivizedAdCount = 1;
                Debug.Log("Wait longer!");
            }
        }
        return false;
    }

    public bool ShowIncentivizedAd()
    {
        if (Stats.instance.gamesPlayed < INTERSTITIALS_START_AFTER_GAME)
        {
            return false;
        }

        // Success is raised directly, with no Heyzap call, and only when a handler is attached;
        // the method still returns true with no listener.
        if (IncentivizedAdSucces != null)
        {
            IncentivizedAdSucces();
        }

        return true;
    }

    private bool ShouldUniRatePromptForRating()
    {
        return _uniRatePromptAllowed;
    }

    public bool uniRatePromptAllowed
    {
        get
        {
            return _uniRatePromptAllowed;
        }
        set
        {
            _uniRatePromptAllowed = value;
        }
    }

    public bool UserDeclinedToRate()
    {
        return UniRate.Instance.declinedThisVersion;
    }

    public void LogUniRateEvent()
    {
        UniRate.Instance.LogEvent(true);
    }

    public void OnEnable()
    {
        // Reading instance creates the singleton, so Init runs only on the first OnEnable.
        if (_instance == null)
            instance.Init();

        // UniRate asks this delegate before prompting; it answers with uniRatePromptAllowed, which
        // is false until set.
        UniRate.Instance.ShouldUniRatePromptForRating += ShouldUniRatePromptForRating;
    }

    public void OnDisable()
    {
        UniRate.Instance.ShouldUniRatePromptForRating -= ShouldUniRatePromptForRating;
    }

    #region Static Properties

    public static AdsManager instance
    {
        get
        {
            if (_instance == null)
                _instance = new AdsManager();

            return _instance;
        }
    }

    #endregion

    public delegate void AdsManagerHandler();
}
