/*
 * Runs the five-day daily bonus panel. On Start, if Constants.Instance.maxLevel is at least 5 and
 * no bonus was claimed today, it advances the stored day count, marks the reward items and shows
 * the panel after half a second; otherwise it destroys the panel. The player then claims either
 * the plain reward or, through a rewarded video, a doubled one. Both paths play the item's
 * particles, wait PARTICLETIME and destroy the panel. On quit, or on disable once a claim date is
 * stored, a reminder notification with id 1 is rescheduled.
 */
using UnityEngine;
using System.Collections;
using System;
using Assets.SimpleAndroidNotifications;

public class DailyBonus : MonoBehaviour {

    private int prevDay;
    private int prevMonth;
    private int prevYear;
    private int dailyNumber;

    private const string DAILYPLAYERPREFS = "dateTimeDailyBonus";
    private const string DAILYNUMBER = "dailyNumber";

    private const float PARTICLETIME = 0.4f;
    private const int maxDailyNumber = 5;

    public Color colorForRectUsed;
    public Color colorForAngleUsed;
    public Color colorForRectCurrent;
    public Color colorForAngleCurrent;
    /// <summary>
    /// Indexed by day minus one, so it needs at least maxDailyNumber entries.
    /// </summary>
    public DailyRewardItem[] items;
    public UIMapScript ui;
    public GameObject PanelWithAd, PanelWithoutAd;
    private bool _buttonClicked;

	void Start () {
       
        // The && short-circuits, so below level 5 CheckDaily does not run and no first-run
        // timestamp is written.
        if (Constants.Instance.maxLevel >= 5 && CheckDaily())
        {
            GiveDailyBonus();
        }
        else
            Destroy(ui.DailyBonus.gameObject);        
	}

    void OnEnable()
    {
        AdManager.onVideoForDailyShown += GiveDoubleBonus;
    }

    bool CheckDaily()
    {
        if (PlayerPrefs.HasKey(DAILYPLAYERPREFS))
        {
            long temp = Convert.ToInt64(PlayerPrefs.GetString(DAILYPLAYERPREFS));
            DateTime lastDailyDate = DateTime.FromBinary(temp);
            // A last claim made yesterday, or two or more days ago, qualifies; a claim today
            // returns false.
            return IsYesterday(lastDailyDate) || lastDailyDate < DateTime.Today;
        }
        else
        {
            // On the first run the current time is stored and the bonus is granted at once.
            PlayerPrefs.SetString(DAILYPLAYERPREFS, DateTime.Now.ToBinary().ToString());
            return true;
        }
    }

    bool IsYesterday( DateTime dt)
    {
        DateTime yesterday = DateTime.Today.AddDays(-1);
        if (dt >= yesterday && dt < DateTime.Today)
            return true;
        return false;
    }

    void SetDailyNumber()
    {
        // Keeps the count in 1..5: a missing key reads 0 and becomes 1, and a stored 5 wraps to 0
        // and then becomes 1. Saving the current time here marks today as claimed.
        dailyNumber = PlayerPrefs.GetInt(DAILYNUMBER);
        if (dailyNumber == maxDailyNumber)
            dailyNumber = 0;
        dailyNumber++;
        PlayerPrefs.SetInt(DAILYNUMBER, dailyNumber);
        PlayerPrefs.SetString(DAILYPLAYERPREFS, DateTime.Now.ToBinary().ToString());
    }

    void GiveDailyBonus()
    {
        SetDailyNumber();
        
        // The doubled-reward panel is offered only for days 1 to 3, which matches the three cases
        // GiveDoubleBonus handles.
        if (dailyNumber >= 4 || !IronSource.Agent.isRewardedVideoAvailable())
        {            
            PanelWithAd.SetActive(false);
            PanelWithoutAd.SetActive(true);
        }
        // Example: on day 3, items 0 and 1 are marked used and item 2 is marked current.
        for (int i = 0; i < dailyNumber - 1 ; i++)
        {            
            items[i].SetActive(DailyRewardItem.Condition.used, colorForAngleUsed, colorForRectUsed);
        }
        if (dailyNumber != 0)
            items[dailyNumber - 1].SetActive(DailyRewardItem.Condition.current, colorForAngleCurrent, colorForRectCurrent);
        StartCoroutine(ShowDailyBonus());
    }

    IEnumerator ShowDailyBonus()
    {
        yield return new WaitForSeconds(.5f);
        ui.ShowPanel(ui.DailyBonus);
    }

    void OnDisable()
    {
        if (PlayerPrefs.HasKey(DAILYPLAYERPREFS))
        {
            DateTime nowTime = DateTime.Now;
            DateTime yesterday = nowTime.AddDays(-1);
            // Delay is the time elapsed since this time yesterday, a day, so the reminder fires
            // tomorrow, when the next bonus can be claimed.
            var time = nowTime.Subtract(yesterday).TotalSeconds;
            // Cancelling first leaves a single pending reminder under id 1.
            NotificationManager.Cancel(1);
            NotificationManager.SendCustom(new NotificationParams
            {
                Id = 1,
                Delay = TimeSpan.FromSeconds(time),
                LargeIcon = "app_icon",
                Title = "Are you ready to play?",
                Message = "A gift is waiting for you!",
                SmallIcon = NotificationIcon.Star,
                SmallIconColor = Color.white
            });
        }
        AdManager.onVideoForDailyShown -= GiveDoubleBonus;
    }

    void OnApplicationQuit()
    {
        DateTime nowTime = DateTime.Now;
        DateTime yesterday = nowTime.AddDays(-1);
        var time = nowTime.Subtract(yesterday).TotalSeconds;
        NotificationManager.Cancel(1);
        NotificationManager.SendCustom(new NotificationParams
        {
            Id = 1,
            Delay = TimeSpan.FromSeconds(time),
            LargeIcon = "app_icon",
            Title = "Are you ready to play?",
            Message = "A gift is waiting for you!",
            SmallIcon = NotificationIcon.Star,
            SmallIconColor = Color.white
        });
    }

    public void OnClickButton()
    {
        // The flag blocks a second claim. OnShowAdButtonClick sets it too, so the plain reward
        // cannot follow the video one.
        if (!_buttonClicked)
        {
            _buttonClicked = true;
            items[dailyNumber - 1].particle.Play();
            // Shifts the 1-based day to a 0-based case: day 3 becomes case 2, which gives five
            // slow boosts.
            dailyNumber--;

            switch (dailyNumber)
            {
                case 0:
                    Constants.Instance.ChangeMoney(5);
                    break;
                case 1:
                    Constants.Instance.ChangeRewindBoost(2);
                    break;
                case 2:
                    Constants.Instance.ChangeSlowBoost(5);
                    break;
                case 3:
                    Constants.Instance.ChangeEraserBoost(3);
                    break;
                case 4:
                    Constants.Instance.ChangeMoney(100);
                    break;
            }
            ui.UpdateStats();
            StartCoroutine(HidePanel());
        }    
	}

    public void OnShowAdButtonClick()
    {
        _buttonClicked = true;
        // The reward arrives later through onVideoForDailyShown, subscribed in OnEnable, which
        // calls GiveDoubleBonus.
        AdManager.Instance.ShowVideo("DoubleDaily");
        
    }

    void GiveDoubleBonus()
    {
        // Uses the same day-to-case shift as OnClickButton, with doubled amounts.
        items[dailyNumber - 1].particle.Play();
        dailyNumber--;

        switch (dailyNumber)
        {
            case 0:
                Constants.Instance.ChangeMoney(10);
                break;
            case 1:
                Constants.Instance.ChangeRewindBoost(4);
                break;
            case 2:
                Constants.Instance.ChangeSlowBoost(10);
                break;
        }
        ui.UpdateStats();
        StartCoroutine(HidePanel());
        
    }

    IEnumerator HidePanel()
    {
        // The delay lets the claim particles play before the panel is removed.
        yield return new WaitForSeconds(PARTICLETIME);
        Die();
    }

    void Die()
    {
        ui.HidePanelReplaceWithGame();
        Destroy(ui.DailyBonus.gameObject);
    }

}
