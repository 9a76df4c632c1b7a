/*
 * Script on the speed-up panel prefab that passes its button clicks to the TravelQuestItem set by
 * ShowSpeedUpPanel. Only ShowAdClicked calls the ad manager directly, and its result comes back
 * through the event that item listens to.
 */
using UnityEngine;
using UnityEngine.UI;

public class TravelQuestUI : MonoBehaviour
{
    public GameObject SpeedUpPanel;
    public Animator Shop;
    public Text moneyInfoText, priceForQuest, timeForAd;
    public GameObject moneyInfo;

    public GameObject AdButton;

    /// <summary>
    /// Assigned by TravelQuestItem.ShowSpeedUpPanel right after the panel is created; every
    /// forwarding method needs it.
    /// </summary>
    public TravelQuestItem travelQuest;

    void Start()
    {

    }

    public void ShowAdClicked()
    {
        AdManager.Instance.ShowVideo("SpeedUpQuest");
    }

    public void SpeedByMoney()
    {
        travelQuest.SpeedByMoney();
    }

    public void HelperButtonClicked()
    {
        travelQuest.HelperButtonClicked();
    }

    void ShowSpeedUpPanel()
    {
        travelQuest.ShowSpeedUpPanel();
    }

    public void HideSpeedPanel()
    {
        travelQuest.HideSpeedPanel();
    }

    public void ShowShop()
    {
        travelQuest.ShowShop();
    }

    public void ShowMessageAdNotAvailable()
    {
        travelQuest.ShowMessageAdNotAvailable();
    }


    public void HideShop()
    {
        travelQuest.HideShop();
    }


    public void MoneyBuyClicked(int number)
    {
        travelQuest.MoneyBuyClicked(number);
    }


    public void OfferBigBuy()
    {
        travelQuest.OfferBigBuy();
    }

}
