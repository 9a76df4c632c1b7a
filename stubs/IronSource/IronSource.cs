// Stand-in for the IronSource ads SDK: a rewarded video is always available; showing one sends opened,
// started, ended, rewarded (with the placement's name) and closed; a test may have the next one closed early
// (opened, started, closed) or the next interstitial load fail. An interstitial loads when asked and,
// shown, opens, succeeds and closes. Each call is logged.
using System;
using UnityEngine;

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo";
    public const string INTERSTITIAL = "interstitial";
}

public class IronSourcePlacement
{
    readonly string m_Name;
    public IronSourcePlacement(string name) { m_Name = name; }
    public string getPlacementName() => m_Name;
    public override string ToString() => m_Name;
}

public class IronSourceError
{
    readonly string m_Description;
    public IronSourceError(string description) { m_Description = description; }
    public override string ToString() => m_Description;
}

public static class IronSourceEvents
{
    public static event Action onRewardedVideoAdOpenedEvent, onRewardedVideoAdClosedEvent, onRewardedVideoAdStartedEvent, onRewardedVideoAdEndedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent, onInterstitialAdLoadFailedEvent, onInterstitialAdShowFailedEvent;
    public static event Action onInterstitialAdReadyEvent, onInterstitialAdShowSucceededEvent, onInterstitialAdClickedEvent, onInterstitialAdOpenedEvent, onInterstitialAdClosedEvent;

    internal static void RewardedShown(string placement, bool closedEarly)
    {
        onRewardedVideoAdOpenedEvent?.Invoke();
        onRewardedVideoAdStartedEvent?.Invoke();
        if (!closedEarly)
        {
            onRewardedVideoAdEndedEvent?.Invoke();
            onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement(placement));
        }
        onRewardedVideoAdClosedEvent?.Invoke();
    }
    internal static void InterstitialReady() => onInterstitialAdReadyEvent?.Invoke();
    internal static void InterstitialLoadFailed() => onInterstitialAdLoadFailedEvent?.Invoke(new IronSourceError("no interstitial loaded"));
    internal static void InterstitialShown()
    {
        onInterstitialAdOpenedEvent?.Invoke();
        onInterstitialAdShowSucceededEvent?.Invoke();
        onInterstitialAdClosedEvent?.Invoke();
    }
    internal static void InterstitialShowFailed() => onInterstitialAdShowFailedEvent?.Invoke(new IronSourceError("no interstitial loaded"));
}

public class IronSource
{
    static IronSource s_Agent;
    public static IronSource Agent => s_Agent ?? (s_Agent = new IronSource());
    bool m_InterstitialLoaded, m_FailNextLoad, m_CloseNextVideoEarly;

    /// <summary>For a test only: the next interstitial load fails, as with the network down.</summary>
    public static void FailNextInterstitialLoad() { Agent.m_FailNextLoad = true; }

    /// <summary>For a test only: the player closes the next rewarded video before its end, so no reward comes.</summary>
    public static void CloseNextVideoEarly() { Agent.m_CloseNextVideoEarly = true; }

    /// <summary>Forgets the loaded interstitial, for a new world.</summary>
    public static void Reset() { s_Agent = null; }

    public void setUserId(string id) => Debug.Log("IronSource.setUserId " + id);
    public void init(string appKey, params string[] adUnits) => Debug.Log("IronSource.init " + appKey + " " + string.Join(",", adUnits));
    public void shouldTrackNetworkState(bool track) => Debug.Log("IronSource.shouldTrackNetworkState " + track);
    public void onApplicationPause(bool paused) => Debug.Log("IronSource.onApplicationPause " + paused);
    public void setGender(string gender) => Debug.Log("IronSource.setGender " + gender);

    public void loadInterstitial()
    {
        Debug.Log("IronSource.loadInterstitial");
        m_InterstitialLoaded = !m_FailNextLoad;
        m_FailNextLoad = false;
        if (m_InterstitialLoaded) IronSourceEvents.InterstitialReady();
        else IronSourceEvents.InterstitialLoadFailed();
    }
    public void showInterstitial() => showInterstitial("DefaultInterstitial");
    public void showInterstitial(string placementName)
    {
        Debug.Log("IronSource.showInterstitial " + placementName);
        if (!m_InterstitialLoaded) { IronSourceEvents.InterstitialShowFailed(); return; }
        m_InterstitialLoaded = false;
        IronSourceEvents.InterstitialShown();
    }

    public bool isRewardedVideoAvailable() => true;
    public bool isRewardedVideoPlacementCapped(string placementName) => false;
    public void showRewardedVideo(string placementName)
    {
        Debug.Log("IronSource.showRewardedVideo " + placementName + (m_CloseNextVideoEarly ? " (closed early)" : ""));
        bool closedEarly = m_CloseNextVideoEarly;
        m_CloseNextVideoEarly = false;
        IronSourceEvents.RewardedShown(placementName, closedEarly);
    }
}
