/*
 * Opens the running offer's panel on the map one second after load and keeps a countdown button
 * visible until the offer's time runs out. Offers decides which offer is running and supplies the
 * remaining seconds, and the big offer wins when both are flagged. Panels open through
 * UIMapScript.ShowPanel, so they wait behind any panel already showing. The countdown coroutine
 * redraws the label each second and hides the button once the remaining time reaches zero.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class OfferOnMap : MonoBehaviour
{
    public UIMapScript ui;
    public Animator offerBig;
    public Animator offerEn;

    /// <summary>
    /// PlayerPrefs key written with 1 when a panel opens through ShowOfferBig or ShowOfferEn.
    /// </summary>
    private const string PP_OFFERSHOWN = "PP_OFFERSHOWN";
    public Text timerText;
    public GameObject buttonWithTimerContainer;



    private float timeForText;

    void Start()
    {
        StartCoroutine(ShowOfferIfAvailable());
    }

    public void ShowOfferBig()
    {
        ui.ShowPanel(offerBig);
        PlayerPrefs.SetInt(PP_OFFERSHOWN, 1);
    }

    public void ShowOfferEn()
    {
        ui.ShowPanel(offerEn);
        PlayerPrefs.SetInt(PP_OFFERSHOWN, 1);
    }

    IEnumerator ShowOfferIfAvailable()
    {
        
        // The flags are read once, one second after Start, so an offer that starts later is not
        // opened here.
        yield return new WaitForSeconds(1f);
        if (Offers.Instance.offerBigAvailable)
        {
            SetButtonWithTimer();
            ShowOfferBig();
        }
        else if(Offers.Instance.offerEnergyAvailable)
        {
            SetButtonWithTimer();
            ShowOfferEn();
        }
    }

    /// <summary>
    /// Reopens the running offer's panel from the button without writing the shown key.
    /// </summary>
    public void ShowOfferOnClick()
    {
        if (Offers.Instance.offerBigAvailable)
        {
            ui.ShowPanel(offerBig);
        }
        else if (Offers.Instance.offerEnergyAvailable)
        {
            ui.ShowPanel(offerEn);
        }
    }


    void SetButtonWithTimer()
    {
        buttonWithTimerContainer.SetActive(true);
        StartCoroutine(CountTime());
    }

    IEnumerator CountTime()
    {
        // The do-while draws the label at least once and stops after ShowTime has clamped the
        // remaining time to 0. The button is then hidden.
        do
        {
            ShowTime();
            yield return new WaitForSeconds(1);
        } while (timeForText > 0);

        buttonWithTimerContainer.SetActive(false);
    }

    void ShowTime()
    {
        // These are the remaining seconds from Offers. The value goes negative after the offer
        // ends and is clamped, so the loop ends and the label reads zero.
        timeForText = Offers.Instance.GetCurrentTime();


        if (timeForText < 0)
        {
            timeForText = 0;
        }
        TimeSpan t = TimeSpan.FromSeconds(timeForText);

        // TotalHours keeps whole days in the hour count: 90000 s gives 25 h and shows "25:00".
        int timerHours = (int)t.TotalHours;
        int timerMinutes = t.Minutes;
        int timerSeconds = t.Seconds;

        // Under an hour the label reads M:SS, so 125 s gives "2:05". From one hour up it shows
        // only hours and minutes, H:MM, whole days counted in the hours.
        if (timerHours == 0)
        {
            // Under a minute the minutes show as a fixed "00", so 7 s gives "00:07".
            if (timerMinutes == 0)
            {
                if (timerSeconds < 10)
                {

                    timerText.text = "00" + ":0" + timerSeconds.ToString();
                }
                else
                {
                    timerText.text = "00" + ":" + timerSeconds.ToString();
                }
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
