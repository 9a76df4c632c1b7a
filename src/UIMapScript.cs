/*
 * Runs the map screen's UI: energy and money labels, a queue of popup panels over a blurred and
 * darkened backdrop, language switching, the rate-us prompt and shop buttons. Panels open through
 * ShowPanel and close through HidePanelReplaceWithGame. The queue's head is the panel on screen;
 * closing it opens the next one, or returns to the game panel when none is left. Opening and
 * closing toggle map swiping on LoadAsyncMap, the blur camera and the spider camera used with the
 * tails shop. Labels follow Constants through OnStatChange, and AdManager callbacks grant energy
 * or play effects.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using GameAnalyticsSDK;

public class UIMapScript : MonoBehaviour
{
    private UIMusicManager soundManager;
    private LoadAsyncMap asyncMap;
    public Blur blurCamera;
    private ScreenManager screenManager;
    public Animator GamePanelAnimator;
    public Animator ShopMoneyAnimator;
    public Animator DailyBonus;
    public Animator ZeroEnergy;
    public Animator EnergyAndMoney;
    public Animator RateUsPanel;
    public GameObject TailsShop;
    public Image blackImg;
    public Text[] Energy;
    public Text[] Money;
    /// <summary>
    /// True while a popup is open. ShowPanelTime sets it and HidePanel clears it.
    /// </summary>
    public bool isDisabled = false;
    public GameObject loadingScreen;

    private static UIMapScript _instance;

    [Header("Localization")] public CONST_STRING_MANAGER RUS;
    [Header("Localization")] public CONST_STRING_MANAGER ENG;
    [Header("Localization")] public CONST_STRING_MANAGER LOCAL;
    [Header("Settings")] public Text MENU;
    [Header("Settings")] public Text Restore;
    [Header("Settings")] public Text WRITE_TO_US;
    [Header("Settings")] public Text Language;
    [Header("Settings")] public Text SOUND;
    [Header("Settings")] public Text MUSIC;
    public Text NAME_ENERGY;
    public Text FULL_RECOVERY_ENERGY;
    public Text INF_ENERGY;
    public Text NAME_BANK;
    public Text[] BEST_OFFER;
    public GameObject ArmyButton;
    public GameObject CameraForSpider;
    public ParticleSystem particleForMoneyShopAd;
    /// <summary>
    /// The head is the panel on screen, and the rest wait their turn in call order.
    /// </summary>
    private Queue<Animator> _animatorQueue;
    
    

    public static UIMapScript Instance
    {
        get
        {
            if (_instance == null)
            {
                // The lookup works before Awake has run. Awake keeps the first instance but does
                // not destroy others.
                _instance = FindObjectOfType<UIMapScript>();
            }

            return _instance;
        }
    }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        // Created in Awake, before any Start can call ShowPanel.
        _animatorQueue = new Queue<Animator>();
    }

    // Use this for initialization
    void Start ()
    {
        asyncMap = FindObjectOfType<LoadAsyncMap>();
        soundManager = FindObjectOfType<UIMusicManager>();
        screenManager = GetComponent<ScreenManager>();

        if (Constants.Instance == null)
        {
            Constants.Instance.Init();
        }
        UpdateStats();
        // The saved language (a missing key is the first table, RUS) labels the map from the start.
        ChangeLocalText();

        // With the queue empty at start, this goes straight to the game panel and turns swiping
        // on.
        HidePanelReplaceWithGame();

        // The level at which the rate-us prompt next appears, 35 when unset. A negative value
        // turns the prompt off.
        int offerLevel = PlayerPrefs.GetInt("rateUsLevel", 35);

        if (offerLevel < 0)
        {
            return;
        }

        // The prompt shows only on arrival from another scene once the max level reaches the
        // stored level. The next prompt moves 30 levels on, so level 36 stores 66.
        if (Offers.Instance._inMapFromAnotherScene && offerLevel - Constants.Instance.maxLevel <= 0)
        {
            PlayerPrefs.SetInt("rateUsLevel", Constants.Instance.maxLevel + 30);
            ShowRateUs();
        }
    }

    private void OnEnable()
    {
        // Subscribed while enabled, so the labels follow every stat change.
        Constants.Instance.OnStatChange += UpdateStats;
        AdManager.onVideoForShopShown += GiveMoneyForAd;
        AdManager.onVideoForZeroEnergyShown += AdForEnergyShown;
    }

    private void OnDisable()
    {
        // Constants may already be gone when this object is disabled at teardown.
        if (Constants.Instance != null)
        {
            Constants.Instance.OnStatChange -= UpdateStats;
        }
        AdManager.onVideoForShopShown -= GiveMoneyForAd;
        AdManager.onVideoForZeroEnergyShown -= AdForEnergyShown;
    }

    public void SetActiveEnergyAndMoney(bool active)
    {
        EnergyAndMoney.SetBool("Open",active);
    }

    public void ShowZeroEnergy()
    {
        ShowPanel(ZeroEnergy);
    }

    public void ShowRateUs()
    {
        ShowPanel(RateUsPanel);
    }

    public void ShowMessageAdNotAvailable()
    {
    }

    public void RestorePurchases()
    {
        Purchaser.Instance.RestorePurchases();
    }

    public void ShowAdForZeroEnergy()
    {
        AdManager.Instance.ShowVideo("ZeroEnergy");
    }

    private void AdForEnergyShown()
    {
        // An ad watched for zero energy grants 5 energy and closes the current panel.
        Constants.Instance.ChangeEnergy(5, false);
        HidePanelReplaceWithGame();
    }

    public void ShowPanel(Animator animator)
    {
		// The panel is enqueued first, so one asked for while another is showing waits until that
		// one closes. For example, A opens and shows, B is queued, and closing A shows B.
		_animatorQueue.Enqueue(animator);

        if (_animatorQueue.Count > 1)
        {
            return;
        }
        

		StartCoroutine(ShowPanelTime(animator));
	}

    public void ShowPanelWithHideCurrent(Animator animator)
    {
        // The head is dropped without a close call, and the new panel opens right away over it.
        if (_animatorQueue.Count > 0)
        {
            _animatorQueue.Dequeue();
        }
        // The panel takes the head's place, ahead of those still waiting.
        var waiting = _animatorQueue.ToArray();
        _animatorQueue.Clear();
        _animatorQueue.Enqueue(animator);
        foreach (var next in waiting) _animatorQueue.Enqueue(next);
        StartCoroutine(ShowPanelTime(animator));
    }

	public void HidePanelReplaceWithGame()
    {

        // Drops the panel being closed. The next waiting panel, now at the queue's head, opens
        // where it stands.
        if (_animatorQueue.Count > 0)
        {
            _animatorQueue.Dequeue();
        }
	    if (_animatorQueue.Count > 0)
	    {
	        StartCoroutine(ShowPanelTime(_animatorQueue.Peek()));
	        return;
	    }
        // With nothing left queued, the top bar returns and the backdrop clears.
        SetActiveEnergyAndMoney(true);
		StartCoroutine(HidePanel());
    }

    public void UpdateStats()
    {
        foreach(Text t in Energy)
        {
            if (t != null)
            {
                t.text = Constants.Instance.energy.ToString();
            }
        }

        foreach (Text t in Money)
        {
            if (t != null)
            {
                t.text = Constants.Instance.money.ToString();
            }
        }
    }

    private IEnumerator HidePanel()
    {
		// The game panel moves to the front of its siblings before the fade and blur run out.
		GamePanelAnimator.transform.SetAsLastSibling();
        blackImg.DOFade(0, 1.5f);
	    FadeBlur(false);
		blackImg.enabled = false;
		isDisabled= false;

		// With the tails shop open, its camera comes back and the shop stays above the game panel.
		// Otherwise map swiping resumes.
		if (TailsShop.activeSelf == true)
		{
			CameraForSpider.SetActive(true);
			screenManager.OpenPanel(GamePanelAnimator);
			TailsShop.transform.SetAsLastSibling();
		}
		else
		{
			screenManager.OpenPanel(GamePanelAnimator);
			asyncMap.SetStopSwype(true);
		}

		yield return null;
    }

    private IEnumerator ShowPanelTime(Animator animator)
    {
		// Swiping stops while a popup is up, and HidePanel turns it back on.
		asyncMap.SetStopSwype(false);
        isDisabled = true;
        FadeBlur(true);

        // Alpha is reset to 0, so each opening fades from clear to 0.6 over 1.5 s.
        Vector4 color = blackImg.color;
        color.w = 0;
        blackImg.color = color;

        blackImg.DOFade(0.6f, 1.5f);

        soundManager.PopUpSound();
        animator.transform.SetAsLastSibling();
        screenManager.OpenPanel(animator);

		// The spider camera is hidden under popups and restored in HidePanel.
		if (TailsShop.activeSelf == true)
		{
			CameraForSpider.SetActive(false);
		}

		yield return null;
	}

    public void ChangeLanguage()
    {
        // A missing key reads 0, so the first toggle picks 1. Any value other than 0 goes back to
        // 0.
        int id = PlayerPrefs.GetInt("Language");

        if (id == 0)
        {
            PlayerPrefs.SetInt("Language", 1);
        }

        else
        {
            PlayerPrefs.SetInt("Language", 0);
        }

        ChangeLocalText();
    }

    void FadeBlur(bool enabled)
    {
        // Stops a running blur so fade-in and fade-out never overlap. Starting by name is what
        // allows stopping by name.
        StopCoroutine("BlurAnimate");
        StartCoroutine("BlurAnimate", enabled);
    }

    IEnumerator BlurAnimate(bool enabled)
    {
        // Fade-in lerps the spread from 0 to 0.5 over T = 0.5 s. Fade-out runs at double speed,
        // about 0.25 s, then turns the camera off. Lerp clamps at its end value, so each loop
        // ends.
        float T = 0.5f;
        float time = 0.0f;
        if (enabled)
        {
            blurCamera.enabled = true;
            blurCamera.iterations = 6;
            while (blurCamera.blurSpread < 0.5f)
            {
                time += Time.deltaTime;
                blurCamera.blurSpread = Mathf.Lerp(0.0f, 0.5f, time / T);
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            while (blurCamera.blurSpread > 0.0f)
            {
                time += Time.deltaTime * 2f;
                blurCamera.blurSpread = Mathf.Lerp(0.5f, 0.0f, time / T);
                yield return new WaitForEndOfFrame();
            }
            blurCamera.iterations = 0;
            blurCamera.enabled = false;
        }
    }

    public void EnergyBuyClicked(int number)
    {
        // The index picks the price and amount from PriceData's parallel arrays.
        int price = PriceData.Instance.EnergyPrice[number];
        int quantity = PriceData.Instance.EnergyQuantity[number];

        // When the player is short of money, the current panel closes, the money shop opens, and
        // an analytics event records the level and index.
        if (price > Constants.Instance.money)
        {
            HidePanelReplaceWithGame();
            ShowPanel(ShopMoneyAnimator);
            soundManager.NoMoney();
            GameAnalytics.NewDesignEvent("levels:energyBuy:onMap:" + Constants.Instance.maxLevel, number);
            UpdateStats();
            return;
        }
        // Index 0 refills energy to the max. Index 1 raises the max by its quantity and then
        // refills to the raised max.
        if (number == 0)
        {
            Constants.Instance.ChangeEnergy(Constants.Instance.MaxEnergy, true);
        }
        else if (number == 1)
        {
            Constants.Instance.ChangeMaxEnergy(quantity);
            Constants.Instance.ChangeEnergy(Constants.Instance.MaxEnergy, true);
        }
        // Money is charged after the energy change, and only on the affordable path.
        Constants.Instance.ChangeMoney(-price);
        UpdateStats();
        soundManager.BuyItem();
        UpdateStats();
    }

    public void MoneyBuyClicked(int number)
    {
        // This only starts the store purchase; the sound plays at once.
        Purchaser.Instance.BuyShopItem(number);
        soundManager.BuyMoney();
    }

    private void GiveMoneyForAd()
    {
        // Plays feedback for the shop ad only; this method changes no stats.
        particleForMoneyShopAd.Play();
        soundManager.BuyItem();
    }

    private void SetText(Text t, string s)
    {
        // Unassigned labels are skipped, so a scene may leave any of them empty.
        if (t != null)
        {
            t.text = s;
        }
    }

    private void ChangeLocalText()
    {
        int id = PlayerPrefs.GetInt("Language");

        // Language 0 selects the RUS table, and anything else selects ENG.
        if (id == 0)
        {
            LOCAL = RUS;
        }
        else
        {
            LOCAL = ENG;
        }
      
        SetText(NAME_ENERGY, LOCAL.NAME_ENERGY);
        SetText(FULL_RECOVERY_ENERGY, LOCAL.FULL_RECOVERY_ENERGY);
        SetText(INF_ENERGY, LOCAL.INF_ENERGY);
        SetText(NAME_BANK, LOCAL.NAME_BANK);

        foreach (Text t in BEST_OFFER)
        {
            SetText(t, LOCAL.BEST_OFFER);
        }

        SetText(WRITE_TO_US, LOCAL.WRITE_TO_US);
        SetText(SOUND, LOCAL.SOUND);
        SetText(MUSIC, LOCAL.MUSIC);

      

        // These three labels come from fixed strings rather than from the tables.
        if (id == 0)
        {
            SetText(Language, "РУССКИЙ");
            SetText(MENU, "НАЗАД К КАРТЕ");
            SetText(Restore,"ВОССТАНОВИТЬ ПОКУПКИ");
        }

        else
        {
            SetText(Language, "ENGLISH");
            SetText(MENU, "BACK TO THE GAME");
            SetText(Restore, "RESTORE PURCHASE");
        }
    }

    public void LoadArmy()
    {
        // The scene loads in the background while the loading screen covers the map.
        SceneManager.LoadSceneAsync("!Army/Army");
        loadingScreen.SetActive(true);
    }

    public void OfferEnergyBuy()
    {
        // Starts the store purchase for the energy offer and refreshes the labels at once.
        Offers.Instance.BuyEnergyOffer();
        UpdateStats();
        soundManager.BuyItem();
    }

    public void OfferBigBuy()
    {
        Offers.Instance.BuyBigOffer();
        UpdateStats();
        soundManager.BuyItem();
    }

    public void ShowTailsShop()
    {
        // The shop and the spider camera turn on and off together. ShowPanelTime and HidePanel
        // check the shop's state to manage the camera.
        TailsShop.SetActive(true);
        CameraForSpider.SetActive(true);
    }

    public void HideTailShop()
    {
		TailsShop.SetActive(false);
		CameraForSpider.SetActive(false);

	}
}
