/*
 * Decides when the big and energy offers run, times them, and grants their contents after
 * purchase. One instance lives across scenes. Init runs once: it sets the level thresholds,
 * listens for remote settings and scene changes, and checks saved timestamps to start or resume an
 * offer. Starting an offer sets its flag and restarts a single CountTime coroutine, which counts
 * elapsed seconds in curTimeOffer until the window ends and then clears both flags. UI classes
 * read the flags and GetCurrentTime, and purchases go through Purchaser with item index 0 for big
 * and 1 for energy.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Assets.SimpleAndroidNotifications;

public class Offers : MonoBehaviour
{
    public OfferBig offerBigInfo;
    public OfferEnergy offerEnergyInfo;

    public bool offerBigAvailable = false;
    public bool offerEnergyAvailable = false;
    /// <summary>
    /// Seconds elapsed in the running offer, shared by both offers. CountTime advances it, and
    /// GetCurrentTime subtracts it from maxSecs.
    /// </summary>
    public float curTimeOffer = 0;

    private static Offers _instance;
    private bool _inited = false;

    private const string OFFER_BIG_SHOWN = "offerbigshownid";
    private const string OFFER_EN_SHOWN = "offerenshownid";

    private bool _hadTransaction = false;
    private float _timeOfLastPurchase = 0;

    /// <summary>
    /// Minimum max level for each offer: 15 for big and 5 for energy by default, replaced by remote
    /// settings when they arrive.
    /// </summary>
    private int levelToShowBig;
    private int levelToShowEn;

    private int defaultLevelToShowBig = 15;
    private int defaultLevelToShowEn = 5;

    /// <summary>
    /// Length of the running offer's window in seconds, set when CountTime starts.
    /// </summary>
    private float maxSecs;

    /// <summary>
    /// Set when build index 0 becomes active after a scene change. UIMapScript.Start reads it
    /// before showing the rate-us panel.
    /// </summary>
    public bool _inMapFromAnotherScene = false;

    public static Offers Instance
    {
        get
        {
            // The lazy lookup also runs Init, so callers see checked offers even before this
            // object's Start.
            if (_instance == null)
            {
                _instance = FindObjectOfType<Offers>();
                _instance.Init();
            }
            return _instance;
        }
    }

    void Awake()
    {
        // The object persists across scene loads. A later copy destroys its own object, so the
        // first one stays the single instance.
        DontDestroyOnLoad(this);

        if (_instance == null)
        {
            _instance = this;
        }
        else if (_instance != this)
        {
            DestroyObject(gameObject);
        }
    }

    void Start()
    {
        Init();
    }

    private void OnDestroy()
    {
        SceneManager.activeSceneChanged -= SceneChanged;
    }

    void OnApplicationQuit()
    {
        // The reminder is sent only when the pppushNotif key exists and an offer is running.
        if (PlayerPrefs.HasKey("pppushNotif"))
        {
            if (offerBigAvailable || offerEnergyAvailable)
            {
                // The reminder fires five minutes before the offer ends: with maxSecs 7200 and
                // 3600 s elapsed, the delay is 3300 s.
                float time = maxSecs - curTimeOffer - 300f;

                // Cancelling id 8 first keeps only one pending reminder.
                NotificationManager.Cancel(8);
                NotificationManager.SendCustom(new NotificationParams
                {
                    Id = 8,
                    Delay = TimeSpan.FromSeconds(time),
                    Title = "Super Sale will be over in 5 minutes! ",
                    Message = "Are you ready for the best offers?",
                    LargeIcon = "app_icon",
                    SmallIcon = NotificationIcon.Star,
                    SmallIconColor = Color.white
                });
            }
        }
    }

    void Init()
    {
        // This guard lets both Start and the Instance getter call Init while the subscriptions
        // happen only once.
        if (_inited) return;

        _inited = true;
        levelToShowBig = defaultLevelToShowBig;
        levelToShowEn = defaultLevelToShowEn;

        RemoteSettings.Updated += HandleRemoteUpdate;

        CheckForOffers();

        SceneManager.activeSceneChanged += SceneChanged;
    }

    private void SceneChanged(Scene scene1, Scene scene2)
    {
        // Only arrival at build index 0 matters here. A running offer keeps its count, and
        // otherwise offers are checked again.
        if (scene2.buildIndex == 0)
        {
            _inMapFromAnotherScene = true;
            if (!offerBigAvailable && !offerEnergyAvailable)
            {
                CheckForOffers();
            }
        }
    }

    void CheckForOffers()
    {
        // Values from QuestItem.ParseTime are treated as elapsed seconds throughout. A nonzero
        // last-purchase value marks the player as a buyer.
        _timeOfLastPurchase = QuestItem.ParseTime("purchaser_timeoflastbought");
        if (_timeOfLastPurchase != 0)
        {
            _hadTransaction = true;
        }

        float timePassed = QuestItem.ParseTime("timeOfLastOfferBig");
        curTimeOffer = timePassed;

        // Non-buyers get the big offer once they reach the level and either 24 h have passed since
        // the last one started or that one is still inside its window. With hoursAvailable 2, 5000
        // s elapsed resumes it; 30000 s does not.
        if (Constants.Instance.maxLevel >= levelToShowBig && !_hadTransaction
            && (timePassed >= 24 * 3600 || timePassed <= offerBigInfo.hoursAvailable * 3600f))
        {
            SetOfferBig();
        }
        else if (Constants.Instance.maxLevel >= levelToShowBig && _hadTransaction && _timeOfLastPurchase >= 72 * 3600
            && (timePassed >= 72 * 3600 || timePassed <= offerBigInfo.hoursAvailable * 3600f))
        {
            SetOfferBig();
        }
        else
        {
            // Clearing the shown key makes the next SetOfferBig stamp a new start time instead of
            // resuming the old window.
            PlayerPrefs.DeleteKey(OFFER_BIG_SHOWN);
        }

        float timeOfLastOfferEnergy = QuestItem.ParseTime("timeOfLastOfferEnergy");
        // Energy is only resumed here, when it started before and is still inside its window. If
        // the big offer also runs, this restarts the count with the energy elapsed time.
        if (timeOfLastOfferEnergy > 0 && timeOfLastOfferEnergy <= (offerEnergyInfo.hoursAvailable * 3600f))
        {
            curTimeOffer = timeOfLastOfferEnergy;
            SetOfferEnergy();
        }
    }


    IEnumerator CountTime()
    {
        maxSecs = offerBigInfo.hoursAvailable * 3600f;

        // When the energy offer is flagged, its window replaces the big one.
        if (offerEnergyAvailable)
        {
            maxSecs = offerEnergyInfo.hoursAvailable * 3600f;
        }

        // Elapsed time beyond the window restarts the count from 0, giving a full window.
        if (curTimeOffer > maxSecs)
        {
            curTimeOffer = 0;
        }

        // The count advances one per WaitForSeconds second and ends when curTimeOffer reaches
        // maxSecs + 1.
        while (curTimeOffer <= maxSecs)
        {
            curTimeOffer++;
            yield return new WaitForSeconds(1);
        }

        // Ending clears both flags, since the two offers share one count.
        if (offerBigAvailable)
        {
            offerBigAvailable = false;
        }

        if (offerEnergyAvailable)
        {
            offerEnergyAvailable = false;
        }
    }

    public float GetCurrentTime()
    {
        // Returns the remaining seconds. The value is negative once the count passes maxSecs, and
        // the UI clamps it to 0.
        return maxSecs - curTimeOffer;
    }

    void SetOfferEnergy()
    {
        offerEnergyAvailable = true;

        // The start time is stamped only when the shown key is missing, so a resumed offer keeps
        // its original start.
        if (!PlayerPrefs.HasKey(OFFER_EN_SHOWN))
        {
            PlayerPrefs.SetString("timeOfLastOfferEnergy", DateTime.Now.ToBinary().ToString());
            PlayerPrefs.SetInt(OFFER_EN_SHOWN, 1);
        }

        // One count at a time: a second would add to the same elapsed time.
        StopCoroutine("CountTime");
        StartCoroutine("CountTime");
    }
    /// <summary>
    /// Tries to start the energy offer and returns true when it starts. It relies on the purchase
    /// state read by the last CheckForOffers.
    /// </summary>
    public bool SetOfferEnergyInGame()
    {
        float timeOfLastOfferEnergy = QuestItem.ParseTime("timeOfLastOfferEnergy");
        
        if (Constants.Instance.maxLevel >= levelToShowEn)
        {
            if (!_hadTransaction || (_hadTransaction && _timeOfLastPurchase >= (24 * 3600)))
            {
                if (timeOfLastOfferEnergy >= (24 * 3600) || timeOfLastOfferEnergy <= (offerEnergyInfo.hoursAvailable * 3600f))
                {
                    // The energy offer waits at least an hour after a big offer starts, or starts
                    // when no big offer time is recorded.
                    if (QuestItem.ParseTime("timeOfLastOfferBig") >= 3600 || QuestItem.ParseTime("timeOfLastOfferBig") == 0)
                    {
                        curTimeOffer = timeOfLastOfferEnergy;
                        SetOfferEnergy();
                        return true;
                    }
                }
            }
        }

        // On refusal the shown key is cleared, so the next start stamps a fresh time.
        PlayerPrefs.DeleteKey(OFFER_EN_SHOWN);
        return false;
    }

    void SetOfferBig()
    {
        offerBigAvailable = true;
        if (!PlayerPrefs.HasKey(OFFER_BIG_SHOWN))
        {
            PlayerPrefs.SetString("timeOfLastOfferBig", DateTime.Now.ToBinary().ToString());
            PlayerPrefs.SetInt(OFFER_BIG_SHOWN, 1);
        }
        // One count at a time: a second would add to the same elapsed time.
        StopCoroutine("CountTime");
        StartCoroutine("CountTime");
    }

    public void BuyBigOffer()
    {
        // The design event name carries the max level, so level 20 gives "bigOfferBuy20".
        string name = "bigOfferBuy" + Constants.Instance.maxLevel;
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent(name, Constants.Instance.maxLevel);
        int amountToSpend = Instance.offerBigInfo.price;
        Purchaser.Instance.BuyOfferItem(0);
    }

    /// <summary>
    /// Grants the big offer's money and three boosts as set in the asset.
    /// </summary>
    public void BigOfferBought()
    {
        Constants.Instance.ChangeRewindBoost(Instance.offerBigInfo.rewindBoost);
        Constants.Instance.ChangeMoney(Instance.offerBigInfo.money);
        Constants.Instance.ChangeEraserBoost(Instance.offerBigInfo.eraserBoost);
        Constants.Instance.ChangeSlowBoost(Instance.offerBigInfo.frostBoost);
    }

    public void BuyEnergyOffer()
    {
        string name = "energyOfferBuy" + Constants.Instance.maxLevel;
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent(name, Constants.Instance.maxLevel);
        int amountToSpend = offerEnergyInfo.price;
        Purchaser.Instance.BuyOfferItem(1);
    }

    public void EnergyOfferBought()
    {
        Constants.Instance.ChangeMaxEnergy(offerEnergyInfo.energyCapacityPlus);
        Constants.Instance.ChangeMoney(offerEnergyInfo.money);
        // Capacity rises first, so the refill is worked out against the raised MaxEnergy: a max of
        // 20 raised by 5 with 3 energy adds 22.
        Constants.Instance.ChangeEnergy((Constants.Instance.MaxEnergy - Constants.Instance.energy), false);
    }

    private void HandleRemoteUpdate()
    {
        // Remote keys fall back to the defaults when absent. New thresholds apply from the next
        // check.
        levelToShowBig = RemoteSettings.GetInt("levelOfferBig", defaultLevelToShowBig);
        levelToShowEn = RemoteSettings.GetInt("defaultLevelToShowEn", defaultLevelToShowEn);
    }


}
