/*
 * Grants occasional gifts once the current level number exceeds 30. Each "start_new_level"
 * notification past that level adds to a count. When the count reaches showGiftEveryLevel, a
 * random gift is granted and its panel shown; that threshold starts at 15 and can be replaced by
 * the remote setting eachNLevelGift. A second gift can be earned by watching a rewarded video. A
 * tutorial path shows a given reward and then a fixed follow-up for the video.
 */
using UnityEngine;
using UnityEngine.UI;
using thelab.mvc;

public class DailyReward : Controller<TeldefenApp>
{
    public Animator dailyPanelAnimator;
    public Animator adGiftPanelAnimator;
    public Image icon, iconAd;
    public Text quantityText, quantityTextAd;
    public Sprite boostRewind, boostEraser, boostSlow, energy;
    public int quantityRewind, quantityEraser, quantitySlow, quantityEnergy;
    public float probabilityDropRewind, probabilityDropEraser, probabilityDropSlow, probabilityDropEnergy;
    private bool _ready;
    private float _secs;
    private int _type;

    private int defaultShowGiftEveryLevel = 15;

    private int showGiftEveryLevel;
    private int _numberOfWins;
    private bool _tutor;

    void Start()
    {
        showGiftEveryLevel = defaultShowGiftEveryLevel;
        RemoteSettings.Updated += HandleRemoteUpdate;
    }

    void OnDestroy()
    {
        RemoteSettings.Updated -= HandleRemoteUpdate;
    }
	
    void OnEnable()
    {
        AdManager.onVideoForGiftShown += GiveGiftForAd;
    }

    void OnDisable()
    {
        AdManager.onVideoForGiftShown -= GiveGiftForAd;
    }
	
    public override void OnNotification (string p_event, Object p_target, params object[] p_data)
    {
        switch (p_event)
        {
            case "start_new_level":
            {
                // Only levels above 30 count, so with the default of 15 the first gift comes on
                // the fifteenth level start past level 30.
                if (app.model.currrentNumberOfLevel > 30)
                    _numberOfWins++;
                if (_numberOfWins >= showGiftEveryLevel)
                {
                    _numberOfWins = 0;
                    _ready = false;
                    GetRandomPresentAndSetUI();
                    app.controller.ui.ShowPanel(dailyPanelAnimator);
                }
                break;
            }
        }
    }

    void GetRandomPresentAndSetUI()
    {
        // The probabilities form consecutive bands. With energy 0.5, slow 0.3 and rewind 0.2, a
        // value of 0.65 passes the first test and falls under 0.8, giving slow. If the value lies
        // past all three bands, no branch runs, quantity stays 0 and _type keeps its previous
        // value.
        var randomType = Random.value;
        var quantity = 0;
        if (randomType < probabilityDropEnergy)
        {
            icon.sprite = energy;
            iconAd.sprite = energy;
            _type = 0;
            quantityText.text = quantityEnergy.ToString();
            quantity = quantityEnergy;
        }
        else if (randomType < probabilityDropEnergy + probabilityDropSlow)
        {
            icon.sprite = boostSlow;
            iconAd.sprite = boostSlow;
            quantityText.text = quantitySlow.ToString();
            _type = 1;
            quantity = quantitySlow;
        }
        else if (randomType < probabilityDropEnergy + probabilityDropRewind + probabilityDropSlow)
        {
            icon.sprite = boostRewind;
            iconAd.sprite = boostRewind;
            quantityText.text = quantityRewind.ToString();
            _type = 2;
            quantity = quantityRewind;
        }        
        quantityTextAd.text = quantity.ToString();
        // The gift is granted as soon as it is drawn, before the player sees the panel.
        GetReward(quantity);
    }


    /// <summary>
    /// Applies quantity to the resource chosen by _type: 0 is energy, 1 slow, 2 rewind and 3
    /// eraser.
    /// </summary>
    public void GetReward(int quantity)
    {
        switch (_type)
        {
            case 0:
                Constants.Instance.ChangeEnergy(quantity,false);
                break;
            case 1:
                Constants.Instance.ChangeSlowBoost(quantity);
                break;
            case 2:
                Constants.Instance.ChangeRewindBoost(quantity);
                break;
            case 3:
                Constants.Instance.ChangeEraserBoost(quantity);
                break;
        }		
    }

    public void ShowAnotherGift()
    {
        // The panel is shown only when a rewarded video is loaded.
        var success = IronSource.Agent.isRewardedVideoAvailable();          
        if (!success)
            return;
        app.controller.ui.ShowPanel(adGiftPanelAnimator);
    }

    public void OpenGiftShowAd()
    {
        AdManager.Instance.ShowVideo("Gift");
    }

    private void GiveGiftForAd()
    {
        // After a tutorial reward, the video grants the fixed follow-up instead of a random gift.
        if (_tutor)
        {
            SetRewardForAdAfterTutorial();
        }
        else
            GetRandomPresentAndSetUI();
        adGiftPanelAnimator.SetTrigger("OpenGift");
    }

    public void ShowRewardForTutorial(int type, int quantity)
    {
        _tutor = true;
        // Only icon is updated here; iconAd keeps whatever sprite it had.
        quantityText.text = quantity.ToString();
        quantityTextAd.text = quantity.ToString();
        _type = type;
        switch (type)
        {
            case 0:
                icon.sprite = energy;
                break;
            case 1:
                icon.sprite = boostSlow;
                break;
            case 2:
                icon.sprite = boostRewind;
                break;
            case 3:
                icon.sprite = boostEraser;
                break;
        }
        app.controller.ui.ShowPanel(dailyPanelAnimator);
        GetReward(quantity);
    }

    private void SetRewardForAdAfterTutorial()
    {
        _tutor = false;
        int quantity = 0;
        // Type 3 is followed by two slow boosts, not eraser. Type 0 matches no case, so nothing is
        // granted and both texts show 0.
        switch (_type)
        {
            case 1:
                iconAd.sprite = boostSlow;
                quantity = 1;
                Constants.Instance.ChangeSlowBoost(quantity);
                break;
            case 2:
                iconAd.sprite = boostRewind;
                quantity = 1;
                Constants.Instance.ChangeRewindBoost(quantity);
                break;
            case 3:
                iconAd.sprite = boostSlow;
                quantity = 2;
                Constants.Instance.ChangeSlowBoost(quantity);
                break;
        }
        quantityText.text = quantity.ToString();
        quantityTextAd.text = quantity.ToString();
    }

    private void HandleRemoteUpdate()
    {
        // Falls back to 15 when the key is absent.
        showGiftEveryLevel = RemoteSettings.GetInt("eachNLevelGift", defaultShowGiftEveryLevel);
    }
}    
