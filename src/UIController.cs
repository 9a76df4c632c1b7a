/*
 * Runs the in-game UI: HUD texts, the win panel with its star rating and energy reward, shop
 * purchases, and a queue of popup animators. ShowPanel enqueues a popup, and only the one at the
 * head is opened with blur, darkening and a game pause, while later ones wait.
 * HidePanelReplaceWithGame closes the head and either opens the next queued popup or returns to
 * the game panel. Level lifecycle notifications, Constants.OnStatChange and AdManager reward
 * events all feed in, and a timer counts play time for the win screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using thelab.mvc;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityStandardAssets.ImageEffects;
using I2.Loc;
using GameAnalyticsSDK;

public class UIController : Controller<TeldefenApp>
{

    public ScreenManager screenManager;
    public GameObject loadingScreen;

    public RectTransform loadingMask;
    UIMusicManager soundManager;
    public MusicManager musicManager;


    [Header("Game")]
    public GameObject GamePanel;
    public Animator GamePanelAnimator;

    public Text Energy;
    public Text Money;
    public Text levelNumberInGame;

    bool isSlowingTime;

    public Image dieBlackScreen;
    [Header("Win Panel")]
    public GameObject WinPanel;
    public Animator WinPanelAnimator;
    public Text TimeText;
    public Text levelTitle;
    public Text Description;
    /// <summary>
    /// Given the energy value from before the first-win reward, so it can show the change.
    /// </summary>
    public StarAppearence Star;
    /// <summary>
    /// Shown instead of AdNotAvailableDownPanel only after a first win while a rewarded video is
    /// available.
    /// </summary>
    public GameObject AdAvailableDownPanel;
    public GameObject AdNotAvailableDownPanel;
    public ParticleSystem energyInWinPanelForAd;

    [Header("Settings Panel")]
    public GameObject SettingsPanel;
    public Animator SettingsPanelAnimator;

    [Header("Shop Panel")]
    public Animator EnergyZeroPanel;
    [Header("Shop Panel")]
    public Animator EnergyOffer;
    /// <summary>
    /// Counts zero-energy popups; every second one tries to show the energy offer instead.
    /// </summary>
    int numberOfZeroShown;
    public Animator ShopEnergyPanelAnimator;
    public Animator ShopMoneyAnimator;
    public PriceData priceData;
    public Animator EnergyAndMoneyTopPanel;
    public ParticleSystem particleForMoneyShopAd;

    [Header("Blur")]
    public Blur blurCamera;

    [Header("Boosts")]
    public GameObject RewindBoost;
    public Text RewindText;
    public GameObject SlowBoost;
    public Text[] moneyTextBoosts;
    public Text[] energyTextBoosts;
    public Text SlowText;
    public GameObject EraserBoost;
    public Text EraserText;

    EraserBoostInfo eraserBoostInfo;
    RewindBoostInfo rewindBoostInfo;
    SlowBoostInfo slowBoostInfo;

    public Image blackImg;

    UIFaceController faceController;

    /// <summary>
    /// Seconds played in the current attempt, reset on a new level and on restart, and shown as
    /// mm:ss when the level is won.
    /// </summary>
    float _timer;
    /// <summary>
    /// Limits the double-energy video to one request per level; cleared on "start_new_level".
    /// </summary>
    bool _adClicked;

    /// <summary>
    /// The head is the popup currently open and later entries wait their turn; ShowPanel opens only
    /// when the queue holds exactly one entry.
    /// </summary>
    private Queue<Animator> _animatorQueue;

    /// <summary>
    /// Builds the queue before any ShowPanel call can need it. The boost info components may be
    /// missing, which UpdateBoostInfo checks, but faceController is used without a check.
    /// </summary>
    void Awake()
    {
        _animatorQueue = new Queue<Animator>();
        eraserBoostInfo = GetComponent<EraserBoostInfo>();
        rewindBoostInfo = GetComponent<RewindBoostInfo>();
        slowBoostInfo = GetComponent<SlowBoostInfo>();
        faceController = GetComponent<UIFaceController>();
    }

    /// <summary>
    /// Mirrors OnEnable so a disabled controller stops getting stat and ad callbacks.
    /// </summary>
    public void OnDisable()
    {
        if (Constants.Instance != null)
        {
            Constants.Instance.OnStatChange -= UpdateBoostInfo;
        }
        AdManager.onVideoForShopShown -= GiveMoneyForAd;
        AdManager.onVideoForZeroEnergyShown -= AdForEnergyShown;
    }

    public void OnEnable()
    {
        if (Constants.Instance != null)
        {
            Constants.Instance.OnStatChange += UpdateBoostInfo;
        }
        AdManager.onVideoForShopShown += GiveMoneyForAd;
        AdManager.onVideoForZeroEnergyShown += AdForEnergyShown;
    }

    /// <summary>
    /// Overwrites any priceData set in the inspector with PriceData.Instance.
    /// </summary>
    void Start()
    {
        WinPanel.SetActive(false);
        SettingsPanel.SetActive(false);
        priceData = PriceData.Instance;
        soundManager = FindObjectOfType<UIMusicManager>();
    }

    public override void OnNotification(string p_event, UnityEngine.Object p_target, params object[] p_data)
    {
        switch (p_event)
        {
            case "start_new_level":
                // Closes any popups back to the game panel and resets the HUD for the new level
                // before the possible interstitial.
                _adClicked = false;
                HidePanelReplaceWithGame();
                blackImg.enabled = false;
                GamePanel.SetActive(true);
                _timer = 0;
                Energy.text = Constants.Instance.energy.ToString();

                levelNumberInGame.text = ScriptLocalization.Get("LEVEL") + " " + app.model.currrentNumberOfLevel.ToString();

                UpdateBoostInfo();

                ShowAdEveryNLevels();
                break;
            case "start":
                blackImg.enabled = false;
                UpdateBoostInfo();
                // Reaching "start" with no energy opens the zero-energy popup at once.
                if (Constants.Instance.energy <= 0)
                {
                    ShowEnergyZeroPopUp();
                }
                break;
            case "win":
                break;
            case "rewindStart":
                UpdateBoostInfo();
                break;
            case "lost":
                // Fades to black over 0.45 s, fires "restart" at 0.5 s while the screen is fully
                // dark, then fades out from 0.5 s to 0.85 s.
                Camera.main.depth = -3;
                DOTween.Sequence().Append(dieBlackScreen.DOFade(1, 0.45f)).InsertCallback(0.5f, () => Notify("restart")).AppendInterval(0.05f).Append(dieBlackScreen.DOFade(0, 0.35f));
                break;
            case "restart":
                Camera.main.depth = -1;
                _timer = 0;
                Energy.text = Constants.Instance.energy.ToString();
                break;
            case "rewindOff":
                // Toggles the rewind boost object on or off each time the event arrives.
                if (RewindBoost.activeSelf)
                {
                    RewindBoost.SetActive(false);
                }
                else
                {
                    RewindBoost.SetActive(true);
                }
                break;
            case "UIPopUpEndCloseAnim@animator-exit":
                // Sent when the popup close animation exits; only then is the popup disabled.
                screenManager.DisablePopUp();
                break;
        }
    }

    /// <summary>
    /// Shows the interstitial only if no purchase has been recorded, past level 13, and when level+1
    /// divides by showAdEveryNLevels (with N=5: levels 14, 19, 24).
    /// </summary>
    private void ShowAdEveryNLevels()
    {
        if (!PlayerPrefs.HasKey("purchaser_timeoflastbought")
            && app.model.currrentNumberOfLevel > 13
            && ((app.model.currrentNumberOfLevel + 1) % AdManager.Instance.showAdEveryNLevels) == 0)
        {
            AdManager.Instance.ShowInterstitial();
        }
    }

    void RestartLevel()
    {
        Notify("start_new_level");
    }

    public void ShowWinAnim()
    {
        SetWinPanel(true);
    }

    /// <summary>
    /// Rates the win by average rotations per circle: 1440 degrees over 2 circles gives 2, which
    /// earns 3 stars if under the 3-star threshold, 2 if under the 2-star one, else 1. Levels up to
    /// 3 always get 3 stars. Energy, the played mark and the ad panel happen only on a level's
    /// first win.
    /// </summary>
    void SetWinPanel(bool active)
    {
        if (active)
        {
            energyInWinPanelForAd.Clear();
            float TotalAngle = app.model.TotalAngleOfDot / 360f / app.model.numberOfCirclesInLevel;
            if(Constants.Instance.currentLevel <= 3)
            {
                app.model.StarsOnLevel = 3;
            }
            else
            {
                app.model.StarsOnLevel = TotalAngle < app.model.NUMBER_OF_ROTATES_TO_GET_3STAR
                ? 3 : TotalAngle < app.model.NUMBER_OF_ROTATES_TO_GET_2STAR
                ? 2 : 1;
            }
            AdAvailableDownPanel.SetActive(false);
            AdNotAvailableDownPanel.SetActive(true);
            if (!Constants.Instance.IsLevelPlayed(app.model.currrentNumberOfLevel))
            {
                // Read before ChangeEnergy so the star display starts from the old value.
                Star.startEnergyNumber = Constants.Instance.energy;
                Constants.Instance.ChangeEnergy(+app.model.StarsOnLevel, true);
                // Marks the level as passed, which makes the next level the current one on the map.
                Constants.Instance.SetLevelAsPlayed(app.model.currrentNumberOfLevel);

                if (IronSource.Agent.isRewardedVideoAvailable())
                {
                    AdAvailableDownPanel.SetActive(true);
                    AdNotAvailableDownPanel.SetActive(false);
                }
            }

            faceController.ChangeFace(app.model.currrentNumberOfLevel);
            ShowPanel(WinPanelAnimator);


            EnergyAndMoneyTopPanel.SetBool("Open", false);
            levelTitle.text = ScriptLocalization.Get("LEVEL") + " " + Constants.Instance.currentLevel;
            // 125.7 s gives "02" and "05", shown as 02:05.
            string min = Mathf.Floor(_timer / 60).ToString("00");
            string sec = Mathf.Floor(_timer % 60).ToString("00");
            TimeText.text = min + ":" + sec;
            Description.text = ScriptLocalization.Get("AWESOME");
            Star.gameObject.SetActive(true);
            // Stars are saved on every win, including replays.
            Constants.Instance.SetLevelStars(app.model.currrentNumberOfLevel, app.model.StarsOnLevel);
        }
        else
        {
            HidePanelReplaceWithGame();
        }
    }

    public void ShowVideoForDoubleStars()
    {
        // Tapping again in the same level does nothing.
        if (_adClicked == false)
        {
            _adClicked = true;
            // The handler removes itself after one reward so a later video of that type gives
            // nothing here; one left by a video closed early is taken off first.
            AdManager.onVideoForDoubleEnergyShown -= GiveDoubleEnergyForWin;
            AdManager.onVideoForDoubleEnergyShown += GiveDoubleEnergyForWin;
            AdManager.Instance.ShowVideo("DoubleEnergyWinPanel");
            AdAvailableDownPanel.SetActive(false);
            AdNotAvailableDownPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Emits one particle per star and passes StarsOnLevel to ChangeEnergy again, on top of the
    /// first-win amount.
    /// </summary>
    void GiveDoubleEnergyForWin()
    {
        energyInWinPanelForAd.Emit(app.model.StarsOnLevel);
        Constants.Instance.ChangeEnergy(app.model.StarsOnLevel, false);
        AdManager.onVideoForDoubleEnergyShown -= GiveDoubleEnergyForWin;
    }

    /// <summary>
    /// A shop popup drops the head before queueing: [Win] becomes [Shop], which opens at once,
    /// while [Win, A] becomes [A, Shop], so the shop waits. Only a lone entry runs the opening
    /// sequence of camera depth, top panel, boost refresh, "slowDis", sound and the ShowPanelTime
    /// coroutine.
    /// </summary>
    public void ShowPanel(Animator animator)
    {

        if (_animatorQueue.Count > 0)
        {
            if (animator == ShopMoneyAnimator || animator == ShopEnergyPanelAnimator)
            {
                _animatorQueue.Dequeue();
            }
        }

        _animatorQueue.Enqueue(animator);

        if (_animatorQueue.Count > 1)
            return;

        Camera.main.depth = -3;
        EnergyAndMoneyTopPanel.SetBool("Open", true);
        app.controller.ui.UpdateBoostInfo();
        Notify("slowDis");
        if (soundManager != null)
        {
            soundManager.PopUpSound();
        }

        StartCoroutine(ShowPanelTime(animator));
    }

    /// <summary>
    /// True while a HidePanel coroutine is past its wait, so overlapping hides run one after
    /// another.
    /// </summary>
    bool hiding;
    /// <summary>
    /// Removes the closing popup from the head, then skips GamePanelAnimator entries. For [Win,
    /// Shop, Settings] it opens Shop and leaves [Shop, Settings] without restoring the camera. If
    /// nothing else is left, it returns to the game, and with no energy it reopens the zero popup.
    /// </summary>
    public void HidePanelReplaceWithGame()
    {
        StartCoroutine(HidePanel());
        Animator animForNextOpening = null;

        if (_animatorQueue.Count > 0)
        {
            animForNextOpening = _animatorQueue.Dequeue();
        }

        if (_animatorQueue.Count > 0)
        {
            animForNextOpening = _animatorQueue.Dequeue();
            while (_animatorQueue.Count > 0 && animForNextOpening == GamePanelAnimator)
            {
                animForNextOpening = _animatorQueue.Dequeue();
            }

            if (animForNextOpening != GamePanelAnimator)
            {
                // The next popup opens at the queue's head, ahead of those still waiting.
                var waiting = _animatorQueue.ToArray();
                _animatorQueue.Clear();
                ShowPanel(animForNextOpening);
                foreach (var next in waiting) _animatorQueue.Enqueue(next);
                return;
            }
        }

        Camera.main.depth = -1;     
        EnergyAndMoneyTopPanel.SetBool("Open", false);
        if(Constants.Instance.energy <= 0)
        {
            // Cancels the increment ShowEnergyZeroPopUp is about to make, so this automatic
            // reopening doesn't advance the offer alternation.
            numberOfZeroShown--;
            ShowEnergyZeroPopUp();
        }
    }

    /// <summary>
    /// Unpauses at once, waits for any earlier hide, then shows the game panel and fades the
    /// darkening out over 1.5 s, clearing the blur 0.7 s later.
    /// </summary>
    IEnumerator HidePanel()
    {
        app.controller.UnPause();
        while (hiding)
        {
            yield return null;
        }
        hiding = true;
        // Second-last sibling keeps the parent's last child drawn above the panel.
        GamePanelAnimator.transform.SetSiblingIndex(GamePanelAnimator.transform.parent.childCount - 2);
        screenManager.OpenPanel(GamePanelAnimator);
        blackImg.DOFade(0, 1.5f);
        yield return new WaitForSeconds(0.7f);
        // A popup opened from the queue meanwhile keeps the blur, the darkening and the slow held.
        if (_animatorQueue.Count == 0)
        {
            FadeBlur(false, null);
            blackImg.enabled = false;
            Notify("slowEn");
        }
        hiding = false;
        yield return null;
    }

    /// <summary>
    /// Starts the blur and resets the darkening alpha to 0 before fading to 0.6, so it never jumps
    /// from an old value. The game pauses and the panel opens 0.2 s later.
    /// </summary>
    IEnumerator ShowPanelTime(Animator animator)
    {
        FadeBlur(true);
        Vector4 color = blackImg.color;
        color.w = 0;
        blackImg.color = color;
        blackImg.DOFade(0.6f, 1.5f);
        yield return new WaitForSeconds(0.2f);
        app.controller.Pause();
        animator.transform.SetSiblingIndex(animator.transform.parent.childCount - 2);
        screenManager.OpenPanel(animator);
        yield return null;
    }

    /// <summary>
    /// Refreshes boost, money and energy texts from Constants; it also runs on every OnStatChange.
    /// </summary>
    public void UpdateBoostInfo()
    {
        RewindText.text = Constants.Instance.rewindBoost.ToString();
        SlowText.text = Constants.Instance.slowBoost.ToString();
        EraserText.text = Constants.Instance.eraserBoost.ToString();

        foreach (var item in moneyTextBoosts)
        {
            item.text = Constants.Instance.money.ToString();
        }

        foreach (var item in energyTextBoosts)
        {
            item.text = Constants.Instance.energy.ToString();
        }

        if (rewindBoostInfo != null)
            rewindBoostInfo.CheckQuantityBoost();

        if (eraserBoostInfo != null)
            eraserBoostInfo.CheckQuantityBoost();

        if (slowBoostInfo != null)
            slowBoostInfo.CheckQuantityBoost();
    }


    void Update()
    {
        // Time passes only while the model reports the game in progress, so paused popups don't
        // add to the win time.
        if (app.model.GameInProgress)
        {
            _timer += Time.deltaTime;
        }
    }

    /// <summary>
    /// number indexes the parallel PriceData arrays. Without enough money the money shop opens.
    /// Index 0 passes MaxEnergy to ChangeEnergy, and index 1 first raises the maximum by
    /// EnergyQuantity.
    /// </summary>
    public void EnergyBuyClicked(int number)
    {
        int cost = priceData.EnergyPrice[number];
        int energy = priceData.EnergyQuantity[number];

        if (cost > Constants.Instance.money)
        {
            ShowPanel(ShopMoneyAnimator);
            soundManager.NoMoney();
        }
        else
        {
            GameAnalytics.NewDesignEvent("levels:energyBuy:level:" + Constants.Instance.currentLevel,number);
            if (number == 0)
            {
                Constants.Instance.ChangeEnergy(Constants.Instance.MaxEnergy, true);
                
            }
            else if(number == 1)
            {
                Constants.Instance.ChangeMaxEnergy(energy);
                Constants.Instance.ChangeEnergy(Constants.Instance.MaxEnergy, true);
            }
            Constants.Instance.ChangeMoney(-cost);
            UpdateBoostInfo();
            soundManager.BuyItem();
        }
        app.controller.ui.UpdateBoostInfo();
    }

    /// <summary>
    /// The purchase result is handled by Purchaser; the sound plays on the click itself.
    /// </summary>
    public void MoneyBuyClicked(int number)
    {
        Purchaser.Instance.BuyShopItem(number);
        soundManager.BuyMoney();
    }

    /// <summary>
    /// Plays only the particle and the sound; no currency changes here.
    /// </summary>
    void GiveMoneyForAd()
    {
        particleForMoneyShopAd.Play();
        soundManager.BuyItem();
    }

    public void OfferEnergyBuy()
    {
        Offers.Instance.BuyEnergyOffer();
        UpdateBoostInfo();
        soundManager.BuyItem();
    }

    public void OfferBigBuy()
    {
        Offers.Instance.BuyBigOffer();
        UpdateBoostInfo();
        soundManager.BuyItem();
    }

    /// <summary>
    /// Same pattern as the other boost purchases: index into PriceData, money shop when short, else
    /// add the boost, spend money, log the design event and refresh.
    /// </summary>
    public void SlowBoostBuyClicked(int number)
    {
        int cost = priceData.SlowPrice[number];
        int slow = priceData.SlowQuantity[number];

        if (cost > Constants.Instance.money)
        {
            ShowPanel(ShopMoneyAnimator);
            soundManager.NoMoney();
        }
        else
        {
            Constants.Instance.ChangeSlowBoost(slow);
            Constants.Instance.ChangeMoney(-cost);
            soundManager.BuyItem();
            GameAnalytics.NewDesignEvent("levels:slowBoostBuyPack:level:" + Constants.Instance.currentLevel,number);
            UpdateBoostInfo();
        }
    }

    public void RewindBoostBuyClicked(int number)
    {
        int cost = priceData.RewindPrice[number];
        int rewind = priceData.RewindQuantity[number];

        if (cost > Constants.Instance.money)
        {
            ShowPanel(ShopMoneyAnimator);
            soundManager.NoMoney();
        }
        else
        {
            Constants.Instance.ChangeRewindBoost(rewind);
            Constants.Instance.ChangeMoney(-cost);
            soundManager.BuyItem();
            GameAnalytics.NewDesignEvent("levels:rewindBoostBuyPack:level:" + Constants.Instance.currentLevel, number);
            UpdateBoostInfo();
        }
    }

    public void EraserBoostBuyClicked(int number)
    {
        int cost = priceData.EraserPrice[number];
        int eraser = priceData.EraserQuantity[number];

        if (cost > Constants.Instance.money)
        {
            ShowPanel(ShopMoneyAnimator);
            soundManager.NoMoney();
        }
        else
        {
            Constants.Instance.ChangeEraserBoost(eraser);
            Constants.Instance.ChangeMoney(-cost);
            soundManager.BuyItem();
            GameAnalytics.NewDesignEvent("levels:eraserBoostBuyPack:level:" + Constants.Instance.currentLevel, number);
            UpdateBoostInfo();
        }
    }

    public void NextLevel()
    {
        // After the last level there is no next one: back to the map.
        if (Constants.Instance.currentLevel >= Constants.Instance.totalNumberOfLevels) { GoToMenu(); return; }
        // Incremented before the notification so "start_new_level" handlers already see the new
        // level.
        Constants.Instance.currentLevel++;
        Notify("start_new_level");
    }

    /// <summary>
    /// Clears the queue so this popup becomes the only entry and opens immediately. The first call
    /// shows EnergyZeroPanel; the second resets the counter and shows EnergyOffer when
    /// Offers.SetOfferEnergyInGame returns true, else EnergyZeroPanel.
    /// </summary>
    public void ShowEnergyZeroPopUp()
    {
        _animatorQueue.Clear();
        app.controller.Pause();
        numberOfZeroShown++;
        if(numberOfZeroShown > 1)
        {
            numberOfZeroShown = 0;
            if (Offers.Instance.SetOfferEnergyInGame())
            {
                ShowPanel(EnergyOffer);
            }
            else
            {
                ShowPanel(EnergyZeroPanel);
            }
        }
        else
        {
            ShowPanel(EnergyZeroPanel);
        }

    }

    public void ShowEnergyShopInZeroEnergy()
    {
        // Clearing first makes the energy shop open at once instead of waiting behind the
        // zero-energy popup.
        _animatorQueue.Clear();
        ShowPanel(ShopEnergyPanelAnimator);
    }

    public void AdForEnergyClicked()
    {
        AdManager.Instance.ShowVideo("ZeroEnergy");
    }

    void AdForEnergyShown()
    {
        // With energy above zero, the close below returns to the game instead of reopening the
        // zero popup.
        Constants.Instance.ChangeEnergy(5, false);
        HidePanelReplaceWithGame();
    }
    public void ShopEnergyClicked()
    {
        ShowPanel(ShopEnergyPanelAnimator);
    }

    bool _comix;

    public void GoToMenu()
    {
        SceneManager.LoadSceneAsync("Map");
        loadingScreen.SetActive(true);
    }

    public void GoToArmy()
    {
        // At level 3 while _comix is false the call does nothing.
        if (app.model.currrentNumberOfLevel == 3 && _comix == false)
        {
        }
        else
        {
            SceneManager.LoadSceneAsync("Army");
            loadingScreen.SetActive(true);
        }
    }

    /// <summary>
    /// Starts BlurAnimate; the optional second Blur follows the same spread, and it is the
    /// iteration count.
    /// </summary>
    public void FadeBlur(bool enabled, Blur blur = null, int it = 6)
    {
        StartCoroutine(BlurAnimate(enabled, blur, it));
    }

    /// <summary>
    /// Enabling raises blurSpread from 0 to 0.5 over 0.5 s. Disabling advances time twice as fast,
    /// about 0.25 s, then turns the blur components off.
    /// </summary>
    IEnumerator BlurAnimate(bool enabled, Blur blur, int it)
    {
        float T = 0.5f;
        float time = 0;
        if (enabled)
        {
            blurCamera.enabled = true;
            if (blur != null)
            {
                blur.enabled = true;
                blur.iterations = it;
            }
            blurCamera.iterations = it;


            // Mathf.Lerp clamps t at 1, so the spread lands exactly on 0.5 and the loop ends; if
            // it already starts at 0.5 or above, the loop never runs.
            while (blurCamera.blurSpread < 0.5f)
            {
                time += Time.deltaTime;

                blurCamera.blurSpread = Mathf.Lerp(0, 0.5f, time / T);
                if (blur != null)
                {
                    blur.blurSpread = Mathf.Lerp(0, 0.5f, time / T);
                }
                yield return new WaitForEndOfFrame();
            }


        }
        else
        {
            while (blurCamera.blurSpread > 0f)
            {
                time += Time.deltaTime * 2f;

                blurCamera.blurSpread = Mathf.Lerp(0.5f, 0, time / T);
                if (blur != null)
                {
                    blur.blurSpread = Mathf.Lerp(0.5f, 0, time / T);
                }
                yield return new WaitForEndOfFrame();
            }
            blurCamera.iterations = 0;
            blurCamera.enabled = false;
            if (blur != null)
            {
                blur.enabled = false;
                blur.iterations = 0;
            }
        }

    }
}
