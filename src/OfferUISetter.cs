/*
 * Fills an offer panel with one offer's contents and prices and runs its countdown label. isBig
 * picks between the big and the energy offer. OnEnable reads the matching asset from Offers and
 * fills the labels only while that offer is flagged available. Asset prices give way to the
 * store's price string when the store returns one, and the old price is then derived from the
 * store's number. The timer reads the remaining seconds from Offers each second until they reach
 * zero.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class OfferUISetter : MonoBehaviour
{
    public Text percentage;
    public Text money;
    public Text frost;
    public Text rewind;
    public Text eraser;
    public Text oldPrice;
    public Text price;
    public Text energyCapacity;
    public Text timerText;

    private OfferBig infoBig;
    private OfferEnergy infoEn;

    private float timeForText;

    public bool isBig = true;

    private void OnEnable()
    {
        infoBig = Offers.Instance.offerBigInfo;
        infoEn = Offers.Instance.offerEnergyInfo;
        // When this panel's offer is not available, the labels keep their previous text and no
        // timer starts.
        if (isBig && Offers.Instance.offerBigAvailable)
        {
            SetBig();
            StartCoroutine(Timer());
        }
        else if(!isBig && Offers.Instance.offerEnergyAvailable)
        {
            SetEnergy();
            StartCoroutine(Timer());
        }
    }

    private void SetBig()
    {   
        // The percent shows as a discount, so 80 gives "-80%".
        percentage.text = "-"+infoBig.percent.ToString()+"%";
        money.text = infoBig.money.ToString();
        frost.text = infoBig.frostBoost.ToString();
        rewind.text = infoBig.rewindBoost.ToString();
        eraser.text = infoBig.eraserBoost.ToString();
        oldPrice.text = infoBig.oldPrice.ToString()+"$";
        price.text = infoBig.price.ToString()+"$";
        // Index 0 is the big offer's store item, the same index Offers.BuyBigOffer passes to
        // BuyOfferItem.
        string pr = Purchaser.Instance.GetItemPrice(Purchaser.offerIDs[0]);
        // An empty string leaves the asset price with its "$" suffix in place.
        if (pr != string.Empty)
        {
            price.text = pr;
        }

        // Dividing by 0.2 makes the old price five times the store price, so 1.99 gives 9.95. A
        // zero store price keeps the asset's old price.
        decimal oldPriceValue = Purchaser.Instance.GetItemPriceDecimal(Purchaser.offerIDs[0]) / 0.2m;
        if (oldPriceValue != 0)
        {
            oldPrice.text = oldPriceValue.ToString();
        }

    }

    private void SetEnergy()
    {
       
        percentage.text = "-" + infoEn.percent.ToString() + "%";
        money.text = infoEn.money.ToString();
        energyCapacity.text = "+" + infoEn.energyCapacityPlus.ToString();
        oldPrice.text = infoEn.oldPrice.ToString() + "$";
        price.text = infoEn.price.ToString() + "$";
        // Index 1 is the energy offer's store item, matching Offers.BuyEnergyOffer.
        string pr = Purchaser.Instance.GetItemPrice(Purchaser.offerIDs[1]);
        if (pr != string.Empty)
        {
            price.text = pr;
        }

        // This applies the same fivefold old price as the big offer, taken from the energy item's
        // store price.
        decimal oldPriceValue = Purchaser.Instance.GetItemPriceDecimal(Purchaser.offerIDs[1]) / 0.2m;
        if (oldPriceValue != 0)
        {
            oldPrice.text = oldPriceValue.ToString();
        }
    }

    /// <summary>
    /// Unlike the map countdown, this loop only stops updating when time runs out. Nothing on the
    /// panel is hidden.
    /// </summary>
    IEnumerator Timer()
    {
        do
        {
            ShowTime();
            yield return new WaitForSeconds(1);
        } while (timeForText > 0);
    }

    void ShowTime()
    {
        timeForText = Offers.Instance.GetCurrentTime();
        // Negative remaining time after the offer ends is clamped, so the label shows zero and
        // Timer stops.
        if(timeForText < 0)
        {
            timeForText = 0;

        }
        TimeSpan t = TimeSpan.FromSeconds(timeForText);

        int timerHours = (int)t.TotalHours;
        int timerMinutes = t.Minutes;
        int timerSeconds = t.Seconds;

        // Under a minute this label reads "00 :S" with no zero padding. From one minute up it uses
        // M:SS. From one hour up it shows only hours and minutes, H:MM, whole days counted in the hours.
        if (timerHours == 0)
        {
            if (timerMinutes == 0)
            {
                timerText.text = "00 :" + timerSeconds.ToString();
            }
            else
            {
                if (timerSeconds < 10)
                {
                    timerText.text = timerMinutes.ToString() + ":0" + timerSeconds.ToString();
                }
                else
                {
                    timerText.text = timerMinutes.ToString() + ":" + timerSeconds.ToString();
                }
            }
        }
        else
        {
            timerText.text = timerHours.ToString() + ":" + timerMinutes.ToString("00");
        }
    }
}
