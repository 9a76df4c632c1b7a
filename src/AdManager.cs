/*
 * Wraps the ironSource SDK for rewarded videos and interstitials, and turns a finished rewarded
 * video into one of six static events chosen by its placement name. The rewarded callback stores
 * the placement. When the video closes, the prize is paid at once, or, if an interstitial is
 * loaded, only after that interstitial closes or fails to show. _curPlacement and
 * _waitingForPrizeAfterVideo carry this state from one SDK callback to the next. Instance finds or
 * creates the single component, and Init registers every callback once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;

public class AdManager : MonoBehaviour
{
    /// <summary>
    /// Placement names passed to ShowVideo; ParseVideoShown matches the name reported back by the
    /// SDK against them.
    /// </summary>
    public const string VIDEO_FOR_SHOP = "Item_Store";
    public const string VIDEO_FOR_ZERO_ENERGY = "ZeroEnergy";
    public const string VIDEO_FOR_SPEEDUP_QUEST = "SpeedUpQuest";
    public const string VIDEO_FOR_DAILY = "DoubleDaily";
    public const string VIDEO_FOR_GIFT = "Gift";
    public const string VIDEO_FOR_DOUBLE_ENERGY_WIN = "DoubleEnergyWinPanel";

    /// <summary>
    /// Raised by ParseVideoShown, one per matching placement name, and only when something is
    /// subscribed.
    /// </summary>
    public static event Action onVideoForShopShown;
    public static event Action onVideoForZeroEnergyShown;
    public static event Action onVideoForSpeedUpQuestShown;
    public static event Action onVideoForDailyShown;
    public static event Action onVideoForGiftShown;
    public static event Action onVideoForDoubleEnergyShown;


    /// <summary>
    /// Set just before the post-video interstitial is shown, so its close or show-failed handler
    /// knows it still owes the video's prize; both handlers clear it after paying.
    /// </summary>
    bool _waitingForPrizeAfterVideo;
    /// <summary>
    /// Set by the ready event and cleared on load failure or after a post-video interstitial;
    /// RewardedVideoAdClosedEvent reads it to decide whether the prize waits for an interstitial.
    /// </summary>
    bool _interstitialLoaded;
    /// <summary>
    /// Cleared once its prize is paid, so a later close without a new reward event pays nothing.
    /// </summary>
    IronSourcePlacement _curPlacement;

    public int defaultShowAdEveryNLevels = 5;
    /// <summary>
    /// Reset to the default in Start and replaced by the remote "eachNLevelAd" value when remote
    /// settings update.
    /// </summary>
    public int showAdEveryNLevels = 5;

    /// <summary>
    /// Raised on every availability change, whether videos became available or not, so subscribers
    /// must check availability themselves.
    /// </summary>
    public static event Action onVideoAdAvailable;

    public static AdManager Instance
    {
        get
        {
            // A component already in the scene is reused; otherwise a new GameObject gets one.
            // Either way Init runs, and its _inited guard makes the later call from Start do
            // nothing.
            if (_instance == null)
            {
                _instance = FindObjectOfType<AdManager>();
                
                if (_instance == null)
                {
                    GameObject go = new GameObject();
                    go.name = "AdManager";
                    _instance = go.AddComponent<AdManager>();
                }
                _instance.Init();
            }
                
            return _instance;
        }
    }

    static AdManager _instance;

    void Awake()
    {
        // Keeps the object across scenes; a duplicate is removed with its GameObject.
        DontDestroyOnLoad(this);

        if(_instance == null)
        {
            _instance = this;
        }
        else if(_instance != this)
        {
            Destroy(gameObject);
        }
    }

    void OnApplicationPause(bool isPaused)
    {
        // Forwards pause and resume to the SDK.
        IronSource.Agent.onApplicationPause(isPaused);
    }

    // Use this for initialization
    void Start()
    {
        // Reset before subscribing to remote updates, so a remote value that arrives later
        // replaces the default.
        showAdEveryNLevels = defaultShowAdEveryNLevels;

        RemoteSettings.Updated += HandleRemoteUpdate;

        Init();
    }

    bool _inited;

    /// <summary>
    /// Runs at most once. The first interstitial load at the end lets _interstitialLoaded become
    /// true before the first video closes.
    /// </summary>
    void Init()
    {
        if (_inited) return;

        _inited = true;

        IronSource.Agent.setUserId(SystemInfo.deviceUniqueIdentifier);

        IronSource.Agent.init("YOUR_IRONSOURCE_APP_KEY", IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL);
        IronSource.Agent.shouldTrackNetworkState(true);

        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;

        IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
        IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;

        IronSource.Agent.loadInterstitial();
    }

    public void ShowVideo(string type)
    {
        // The type string is the placement name that comes back in the rewarded event and selects
        // the event to raise.
        IronSource.Agent.showRewardedVideo(type);
    }

    public void ShowInterstitial()
    {
        IronSource.Agent.showInterstitial();
    }

    void RewardedVideoAdOpenedEvent()
    {
        // Game audio is silenced while the video plays.
        AudioListener.pause = true;
    }

    void RewardedVideoAdClosedEvent()
    {
        // Audio resumes only when the "musicMute" pref is 0, so a player who muted music stays
        // muted.
        if (PlayerPrefs.GetInt("musicMute") == 0)
        {
            AudioListener.pause = false;
        }
        // With an interstitial ready, the prize is deferred until it closes. Otherwise it is paid
        // now; if no rewarded event arrived, _curPlacement is null and nothing is paid.
        if (_interstitialLoaded)
        {
            StartCoroutine(ShowInterstitialAfterVideo());
        }
        else
        {
            ParseVideoShown(_curPlacement);
        }
    }

    /// <summary>
    /// Requests another load, waits half a second of scaled game time, then shows the interstitial
    /// under the "AfterVideo" placement.
    /// </summary>
    IEnumerator ShowInterstitialAfterVideo()
    {
        IronSource.Agent.loadInterstitial();

        yield return new WaitForSeconds(0.5f);

        Debug.Log("ShowBunnerAfterVideo");
        // Set before the show call so the close or show-failed handler pays the stored prize.
        _waitingForPrizeAfterVideo = true;
        IronSource.Agent.showInterstitial("AfterVideo");
    }

    void RewardedVideoAvailabilityChangedEvent(bool available)
    {
        if (onVideoAdAvailable != null) onVideoAdAvailable();
    }

    void RewardedVideoAdStartedEvent()
    {

    }

    void RewardedVideoAdEndedEvent()
    {

    }

    void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {
        // Only stored here; the payout waits for the close callback.
        _curPlacement = placement;
    }

    void RewardedVideoAdShowFailedEvent(IronSourceError error)
    {

    }


    void InterstitialAdLoadFailedEvent(IronSourceError error)
    {
        // With no interstitial loaded, the next video close pays its prize immediately.
        _interstitialLoaded = false;
    }

    void InterstitialAdShowSucceededEvent()
    {

    }

    void InterstitialAdShowFailedEvent(IronSourceError error)
    {
        // The prize is still paid when the post-video interstitial cannot appear, so a watched
        // video is never left unrewarded by this path.
        if (_waitingForPrizeAfterVideo)
        {
            ParseVideoShown(_curPlacement);
            _waitingForPrizeAfterVideo = false;
            _interstitialLoaded = false;
        }
        // A failed load leaves nothing to show: loads again, so the next level break has one.
        IronSource.Agent.loadInterstitial();
    }

    void InterstitialAdClickedEvent()
    {
    }

    void InterstitialAdClosedEvent()
    {
        // Pays the deferred prize, then marks the interstitial as used. The load below prepares
        // the next one.
        if (_waitingForPrizeAfterVideo)
        {
            ParseVideoShown(_curPlacement);
            _waitingForPrizeAfterVideo = false;
            _interstitialLoaded = false;
        }
        IronSource.Agent.loadInterstitial();
    }

    void InterstitialAdReadyEvent()
    {
        _interstitialLoaded = true;
    }

    void InterstitialAdOpenedEvent()
    {

    }

    void ParseVideoShown(IronSourcePlacement placement)
    {
        // A null placement pays nothing. An unknown name matches no case and raises nothing, but
        // it is still cleared.
        if (placement == null) return;
        _curPlacement = null;

        switch (placement.getPlacementName())
        {
            case VIDEO_FOR_SHOP:
                if (onVideoForShopShown != null) onVideoForShopShown();
                break;
            case VIDEO_FOR_ZERO_ENERGY:
                if (onVideoForZeroEnergyShown != null) onVideoForZeroEnergyShown();
                break;
            case VIDEO_FOR_SPEEDUP_QUEST:
                if (onVideoForSpeedUpQuestShown != null) onVideoForSpeedUpQuestShown();
                break;
            case VIDEO_FOR_DAILY:
                if (onVideoForDailyShown != null) onVideoForDailyShown();
                break;
            case VIDEO_FOR_GIFT:
                if (onVideoForGiftShown != null) onVideoForGiftShown();
                break;
            case VIDEO_FOR_DOUBLE_ENERGY_WIN:
                if (onVideoForDoubleEnergyShown != null) onVideoForDoubleEnergyShown();
                break;
        }
    }

    void HandleRemoteUpdate()
    {
        // Falls back to defaultShowAdEveryNLevels when the remote key is missing.
        showAdEveryNLevels = RemoteSettings.GetInt("eachNLevelAd", defaultShowAdEveryNLevels);
    }
}
