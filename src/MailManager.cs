/*
 * Runs the daily mail reward shown to players logged into Facebook. At Start, a flag saved in
 * PlayerPrefs picks the logged-in or login view, and FacebookManager can later change it through
 * LogIn or UnLogin. While the player is logged in, EnergyTimer counts unscaled time, and every 23
 * hours SetGift opens one of two mail slots. A friend's gift opens slot 0 with the sender's
 * picture instead. GetGift claims a slot: it deletes pending gift requests, grants 5 energy and
 * restarts the count, and once both slots are closed it saves the claim time under the key that
 * StartEnergyTime reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;

public class MailManager : MonoBehaviour
{
    private bool isLogin;
    const string PP_FACEBOOK = "facebookLoggedIn";
    const string PP_MAILENERGY = "mailEnergy";
    const string PP_POPUP = "mailPopUp";
    /// <summary>
    /// Seconds counted into the current 23-hour period; EnergyTimer adds to it and GetGift resets
    /// it.
    /// </summary>
    float _secsSinceLastQuit;
    public Text timer;
    public GameObject[] buttonGetMail;
    public ParticleSystem particleSys;
    public GameObject timerPanel;
    public GameObject LoginPanel;
    public GameObject mailPanel;
    public NotificatorsManager notifRanks;
    public Animator facebookLoginPopUp;
    private UIMapScript uimap;
    public Image[] avatars;
    private Sprite defaultSpriteForAvatar;
    public Text energyNumber1;
    public Text energyNumber2;
    public GameObject ButtonShowGift1;
    public GameObject ButtonGetGift1;
    public GameObject ButtonShowGift2;
    public GameObject ButtonGetGift2;

    public Button[] getEnergyBut;


    private void Start()
    {
        buttonGetMail[0].SetActive(false);
        buttonGetMail[1].SetActive(false);
        energyNumber1.text = 5.ToString();
        energyNumber2.text = 5.ToString();
        ButtonGetGift1.SetActive(false);
        ButtonGetGift2.SetActive(false);
        defaultSpriteForAvatar = avatars[0].sprite;
        mailPanel.SetActive(false);

		// The saved flag picks the first view before the SDK answers; FacebookManager may switch
		// it later.
		if (PlayerPrefs.GetInt(PP_FACEBOOK) == 1)
        {
            isLogin = true;
            LoginPanel.SetActive(false);
            mailPanel.SetActive(true);
            timerPanel.SetActive(true);
            StartEnergyTime();
        }
        else
        {
            mailPanel.SetActive(false);
            LoginPanel.SetActive(true);
            StartCoroutine(ShowLoginPopUp());
        }
    }

    IEnumerator ShowLoginPopUp()
    {
        // The counter starts at 2 when unsaved and rises on each logged-out Start. At 5 the popup
        // shows and the counter resets, so the popup first appears on the fourth such start and
        // then on every sixth.
        var n = PlayerPrefs.GetInt(PP_POPUP, 2);
        if (n >= 5)
        {
            n = 0;
            yield return new WaitForSeconds(0.5f);
            UIMapScript.Instance.ShowPanel(facebookLoginPopUp);
        }
        else
        {
            n++;
        }
        PlayerPrefs.SetInt(PP_POPUP, n);
    }
    public void LoginClicked()
    {
        FindObjectOfType<FacebookManager>().LogIn();
    }


    public void LogIn()
    {
        timerPanel.SetActive(true);
        isLogin = true;
        PlayerPrefs.SetInt(PP_FACEBOOK, 1);
        StartEnergyTime();
        LoginPanel.SetActive(false);
        mailPanel.SetActive(true);
    }

    public void UnLogin()
    {
        isLogin = false;
        PlayerPrefs.SetInt(PP_FACEBOOK, 0);
        LoginPanel.SetActive(true);
        mailPanel.SetActive(false);
        timerPanel.SetActive(false);
    }


    void StartEnergyTime()
    {
        // The result is used as seconds since the saved claim time. A value of 0 counts as one
        // full period and opens one slot.
        var totalTime = QuestManager.ParseTime(PP_MAILENERGY);
        if (totalTime == 0)
        {
            totalTime = 23 * 3600;
        }
        int lastQuitTimeInHours = (int)totalTime / 3600;
        // Example: 50 hours elapsed gives n = 2, so SetGift(1) opens both slots. The remaining
        // 14400 seconds carry into the new period, and the timer shows 19:00.
        int n = lastQuitTimeInHours / 23;
        if (n > 0)
        {
            SetGift(n - 1);
        }
        _secsSinceLastQuit = totalTime - n * 23f * 3600f;
        // One timer at a time: a second would add to the same elapsed time.
        StopCoroutine("EnergyTimer");
        // The string form is what lets the StopCoroutine call above find this coroutine.
        StartCoroutine("EnergyTimer");
    }

    IEnumerator EnergyTimer()
    {
        while (true)
        {
            _secsSinceLastQuit += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
            // After 23 hours one slot opens and only the surplus is kept, so the next period
            // starts where this one overran.
            if (_secsSinceLastQuit / 3600 > 23)
            {
                SetGift(0);
                _secsSinceLastQuit -= 23 * 3600;
            }
            ShowTime(_secsSinceLastQuit);
        }
    }

    void ShowTime(float time)
    {
        // Time left in the period, clamped at zero; for example, 100 seconds elapsed leaves 82700,
        // shown as 22:58.
        var timeLeft = 23 * 3600 - (int)time;
        if (timeLeft < 0)
        {
            timeLeft = 0;
        }
        TimeSpan t = TimeSpan.FromSeconds(timeLeft);
        int hour = t.Hours;
        int min = t.Minutes;
        string strH = hour.ToString();
        if (hour < 10)
        {
            strH = "0" + strH;
        }
        string strM = min.ToString();
        if (min < 10)
        {
            strM = "0" + strM;
        }
        timer.text = strH + ":" + strM;
    }

    public void SetGift(int n)
    {
        // n is clamped to 0..1: 0 opens slot 0 only, any larger value opens both, and a negative
        // value opens nothing.
        if (n < 0)
            return;
        if (n > 1)
            n = 1;
        for (int i = 0; i <= n; i++)
        {
            buttonGetMail[i].SetActive(true);
            // A slot claimed before was shrunk to nothing and its button turned off.
            buttonGetMail[i].transform.localScale = Vector3.one;
            getEnergyBut[i].enabled = true;
        }
        mailPanel.SetActive(true);
        timerPanel.SetActive(false);
        notifRanks.SetMail(true);
    }

    public void SetGiftWithFBUser(int n, Texture2D pic)
    {
        // The pivot is the image's bottom-left corner; every opened slot gets the same picture.
        Sprite fbPic = Sprite.Create(pic, new Rect(0, 0, pic.width, pic.height), new Vector2()); 

        if (n < 0)
            return;
        if (n > 1)
            n = 1;
        for (int i = 0; i <= n; i++)
        {
            buttonGetMail[i].SetActive(true);
            buttonGetMail[i].transform.localScale = Vector3.one;
            getEnergyBut[i].enabled = true;
            avatars[i].sprite = fbPic;
        }
        mailPanel.SetActive(true);
        timerPanel.SetActive(false);
        notifRanks.SetMail(true);
    }

    public void GetGift(int k)
    {
        FindObjectOfType<FacebookManager>().DeleteRequests();
        // Disabled at once so a second click during the animation cannot claim the slot twice.
        getEnergyBut[k].enabled = false;
        // The slot bounces to 1.2 and then shrinks to 0 before it is hidden.
        DOTween.Sequence().Append(buttonGetMail[k].transform.DOScaleY(1.2f, 0.2f)).Append(buttonGetMail[k].transform.DOScaleY(0f, 0.7f)).OnComplete(
           () =>
           {
               buttonGetMail[k].SetActive(false);
               // The claim time is stored only when both slots are closed, as the binary form of
               // the local time.
               if (!buttonGetMail[0].activeSelf && !buttonGetMail[1].activeSelf)
               {
                   timerPanel.SetActive(true);
                   PlayerPrefs.SetString(PP_MAILENERGY, DateTime.Now.ToBinary().ToString());
               }
           });
        particleSys.Play();
        Constants.Instance.ChangeEnergy(5,false);
        _secsSinceLastQuit = 0;
        notifRanks.SetMail(false);
    }

    public void ShowGift(int k)
    {
        // Swaps the reveal button for the claim button; any k other than 0 or 1 does nothing.
        if (k == 0)
        {
            ButtonShowGift1.SetActive(false);
            ButtonGetGift1.SetActive(true);
        }
        if (k == 1)
        {
            ButtonShowGift2.SetActive(false);
            ButtonGetGift2.SetActive(true);
        }
    }

    #region promote requests
    public void SendInvite()
    {
        FindObjectOfType<FacebookManager>().SendInvite();

    }

    public void SendGift()
    {
        FindObjectOfType<FacebookManager>().SendGift();
    }
    #endregion
}
