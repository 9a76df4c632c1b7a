/*
 * Hands the army's buttons out to quests and to one travel quest, and limits quests to three per
 * three-hour window across sessions. Init is called from outside rather than from Start. It draws
 * buttons at random from armyManager.buttons and removes each one it assigns, so no button serves
 * two quests and the travel quest gets what is left. The window start and the count of used quests
 * live in PlayerPrefs: CheckTime reads them during Init, and OnDisable writes them back and
 * schedules a reminder for when the window ends. Other scripts reach the scene's manager through
 * Instance and drive the shared dialogue and helper slider through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using OnQuestChoose = OnStatChange;

public class QuestManager : MonoBehaviour
{
    /// <summary>
    /// HideOtherQuests raises OnQuestChoose and ShowOtherQuests raises OnQuestDone. Each event
    /// needs at least one subscriber before those methods run, since Invoke is called on it
    /// directly.
    /// </summary>
    public event OnQuestChoose OnQuestChoose;

    public event OnQuestChoose OnQuestDone;

    public SwypeCamera cameraWithSwype;

    [Header("Parameter")]
    public float PriceForOneMinute;
    public float TimeForWatchingAdInMinutes;

    /// <summary>
    /// The number of quests offered per window; Init subtracts the stored used count from it.
    /// </summary>
    private const int numberOfQuestsAvailableForTime = 3;
    /// <summary>
    /// The window length in hours; times are compared in seconds, so 3 becomes 10800.
    /// </summary>
    private const int timeInHoursQuestAvailable = 3;
    /// <summary>
    /// PlayerPrefs key holding the window start, a DateTime written as ToBinary().ToString().
    /// </summary>
    const string PP_TIMESINCELASTENTER = "questManagerPP";
    /// <summary>
    /// PlayerPrefs key holding how many quests of the current window are already used.
    /// </summary>
    const string PP_QUESTSAVAILABLE = "nQuestsAvailable";
    public int numberOfQuestsAvailable;
    public int numberOfQuestsDone = 0;
    /// <summary>
    /// Set by SetNewQuestsAvailable when no window is stored or the stored one has run out.
    /// </summary>
    private bool newQuestsAvailable = false;

    [Header("Items")]

    public ArmyManager armyManager;
    public ArmyTutorial armyTutorial;

    public List<QuestItem> quests;
    public QuestItem curQuest;
    public TravelQuestItem travelQuest;

    public Experience experienceManager;

    public enum QuestType
    {
        find,
        wakeUp,
        travel,
        fire,
        findEj,
        collect
    }

    //QuestManageHelper
    [Header("SliderHelper")]
    public Image icon;
    public Slider slider;
    public Text sliderValue;
    public GameObject greenNotif;
    public GameObject SliderHelper;

    //QuestManagerDialogue

    [Header("Dialogue")]
    public Transform dialogueWindowLookDown;
    [Header("Dialogue")]
    public Transform dialogueWindowLookUp;
    /// <summary>
    /// Buttons above this y get the LookDown dialogue and the others get the LookUp one, as
    /// TravelQuestItem chooses them.
    /// </summary>
    public float dialogueWindowMaxYForLookUp;

    public Text dialogueTitleDown;
    public Text dialogueDescrDown;

    public Text dialogueTitleUp;
    public Text dialogueDescrUp;

    private bool _inited;
    private static QuestManager _instance;

    /// <summary>
    /// On first access it finds the manager in the scene and caches it; it stays null if the scene
    /// has none.
    /// </summary>
    public static QuestManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<QuestManager>();
            }
            return _instance;
        }
    }

    //NOT init at start for prelaunch
    private void Start()
    {
    }

    /// <summary>
    /// Gives the first quest in the list a random host button, then up to numberOfButtonsNeeded
    /// helper buttons, stopping when the pool runs out. Both quests and armyManager.buttons must be
    /// non-empty, since indexing an empty list throws.
    /// </summary>
    public void InitFirstQuestForTutorial()
    {
        QuestItem q = quests[0];
        q.GetQuest();
        q.Init();

        ButtonInArmy host = armyManager.buttons[UnityEngine.Random.Range(0, armyManager.buttons.Count)];
        armyManager.buttons.Remove(host);
        host.InitQuest(q);

        for (int i = 0; i < q.numberOfButtonsNeeded; i++)
        {
            if (armyManager.buttons.Count <= 0)
            {
                break;
            }
            ButtonInArmy button = armyManager.buttons[UnityEngine.Random.Range(0, armyManager.buttons.Count)];
            armyManager.buttons.Remove(button);
            q.buttons.Add(button);
        }
        curQuest = q;
    }

    public void Init()
    {
        // Returns at once when _inited is set, and also when the tutorial says quests are not
        // available yet.
        if (_inited)
        {
            return;
        }
        armyTutorial.Init();

        if (!armyTutorial.questsAvailable)
        {
            return;
        }

        // During the second tutorial the tutorial coroutine takes over and no quests are handed
        // out here.
        if (armyTutorial.secondTutorial)
        {
            StartCoroutine(armyTutorial.SecondTutorial());
            return;
        }

        CheckTime();

        // Outside the tutorial quest phase, the quests are shuffled by sorting on a random key.
        // Inside that phase the order is kept, the window counts as one quest used, and the first
        // quest is skipped in the loop below.
        if (!armyTutorial.secondTutorialQuestPhase)
        {
            quests = quests.OrderBy(x => UnityEngine.Random.value).ToList(); //shuffle
        }
        else
        {
            newQuestsAvailable = false;
            PlayerPrefs.SetInt(PP_QUESTSAVAILABLE, 1);
        }

        // Worked count: a fresh window gives 3 and resets the stored used count to 0. Otherwise
        // the count is 3 minus the stored value, so 0 used gives 3 and 1 gives 2, while 2 or more
        // give 1 or less, which is clamped to 0.
        if (newQuestsAvailable)
        {
            numberOfQuestsAvailable = numberOfQuestsAvailableForTime;
            PlayerPrefs.SetInt(PP_QUESTSAVAILABLE, 0);
        }
        else
        {
            numberOfQuestsAvailable = numberOfQuestsAvailableForTime - PlayerPrefs.GetInt(PP_QUESTSAVAILABLE);
            if (numberOfQuestsAvailable <= 1)
            {
                numberOfQuestsAvailable = 0;
            }
        }

        Debug.Log("numberOfQuestsAvailable " + numberOfQuestsAvailable + " " + armyManager.buttons.Count);

        foreach (QuestItem q in quests)
        {
            if (numberOfQuestsAvailable <= 0)
            {
                break;
            }
            if (armyTutorial.secondTutorialQuestPhase && q == quests[0])
            {
                continue;
            }
            q.GetQuest();

            // Skips a quest whose host and helpers would use up the whole pool. With 5 buttons
            // free, a quest needing 4 is skipped, while one needing 3 takes a host and 3 helpers
            // and leaves 1 for the travel quest.
            if (q.numberOfButtonsNeeded >= armyManager.buttons.Count - 1)
            {
                continue;
            }

            q.Init();
            // Only an available quest gets a host button; an unavailable one still takes its
            // helper buttons and still counts against the window.
            if (q.available)
            {
                // When the pool is empty, the quest is flagged as not yet started and handing out
                // stops.
                if (armyManager.buttons.Count <= 0)
                {
                    q._notYetStarted = true;
                    break;
                }

                ButtonInArmy host = armyManager.buttons[UnityEngine.Random.Range(0, armyManager.buttons.Count)];
                armyManager.buttons.Remove(host);
                host.InitQuest(q);
            }

            for (int i = 0; i < q.numberOfButtonsNeeded; i++)
            {
                if (armyManager.buttons.Count <= 0)
                {
                    break;
                }
                ButtonInArmy button = armyManager.buttons[UnityEngine.Random.Range(0, armyManager.buttons.Count)];
                armyManager.buttons.Remove(button);
                q.buttons.Add(button);
            }
            numberOfQuestsAvailable--;
        }


        //travelQuest part

        if (armyManager.buttons.Count <= 0)
        {
            return;
        }
        // The travel quest gets its host first, and its Init must run before its q is read. If it
        // has already started, no further warriors are drawn.
        ButtonInArmy button2 = armyManager.buttons[UnityEngine.Random.Range(0, armyManager.buttons.Count)];
        armyManager.buttons.Remove(button2);
        travelQuest.ButtonInArmy = button2.transform;
        travelQuest.Init();
        int num = travelQuest.q.NumberOfWarriorsToLeave;
        if (travelQuest._started)
        {
            num = 0;
        }
        for (int i = 0; i < num; i++)
        {
            if (armyManager.buttons.Count <= 0)
            {
                break;
            }
            ButtonInArmy button = armyManager.buttons[UnityEngine.Random.Range(0, armyManager.buttons.Count)];
            armyManager.buttons.Remove(button);
            travelQuest.buttonsToTravel.Add(button);
        }
        // The host button shows the travel quest only when that quest is available.
        if (travelQuest.available)
        {
            button2.InitQuest(travelQuest);
        }
    }

    /// <summary>
    /// Passes a dialogue click to the current quest; does nothing when none is set.
    /// </summary>
    public void OnDialogueClick()
    {

        if (curQuest != null)
        {
            curQuest.OnClickButton();
        }
    }

    public void HideOtherQuests()
    {
        OnQuestChoose.Invoke();
    }

    public void ShowOtherQuests()
    {
        OnQuestDone.Invoke();
    }


    /// <summary>
    /// Fills both dialogue variants with the localized done texts, because either one may be the
    /// window on screen.
    /// </summary>
    public void SetDialogueAsDone()
    {
        dialogueTitleDown.text = I2.Loc.ScriptLocalization.Get("Nice job!");
        dialogueDescrDown.text = I2.Loc.ScriptLocalization.Get("Thanks!");

        dialogueTitleUp.text = I2.Loc.ScriptLocalization.Get("Nice job!");
        dialogueDescrUp.text = I2.Loc.ScriptLocalization.Get("Thanks!");
    }


    /// <summary>
    /// Plays the slider particle, adds the experience and then raises OnQuestDone through
    /// ShowOtherQuests.
    /// </summary>
    public void AddExperience(int exp)
    {
        experienceManager.particleSlider.Play();
        experienceManager.AddExp(exp);
        ShowOtherQuests();
    }

    /// <summary>
    /// Sizes the icon to 180 units high while keeping the sprite's aspect: a native 360 by 120
    /// sprite has aspect 3 and becomes 540 by 180.
    /// </summary>
    public void SetIcon(Sprite s)
    {
        icon.sprite = s;
        icon.SetNativeSize();
        var r = icon.GetComponent<RectTransform>();
        float aspect = r.rect.width / r.rect.height;
        r.sizeDelta = new Vector2(180 * aspect, 180);
    }

    /// <summary>
    /// The label shows the value over maxValue, so 2 of 5 reads "2/5".
    /// </summary>
    public void SetSliderValue(int value)
    {
        slider.value = value;
        sliderValue.text = value + "/" + slider.maxValue;
    }

    /// <summary>
    /// Opens the current quest's dialogue and swipes the camera to its host button's x; during the
    /// second tutorial it also hides the helper hand.
    /// </summary>
    public void SwypeToButtonWithDoneDialogue()
    {
        if (curQuest == null)
        {
            return;
        }
        curQuest.ShowDialogueByClickOnHelper();
        cameraWithSwype.SwypeToX(curQuest.ButtonInArmy.position.x);
        if (armyTutorial.secondTutorial)
        {
            armyTutorial.DisableHandForHelper();
        }
    }

    /// <summary>
    /// Swipes to the travel quest's host button, which Init must already have set.
    /// </summary>
    public void SwypeToButtonWithDoneDialogueTravel()
    {

        if (travelQuest == null)
        {
            return;
        }
        cameraWithSwype.SwypeToX(travelQuest.ButtonInArmy.position.x);
    }

    /// <summary>
    /// Starts a fresh window now: elapsed time becomes 0 and the window start becomes the current
    /// clock.
    /// </summary>
    void SetNewQuestsAvailable()
    {
        newQuestsAvailable = true;
        time = 0;
        _windowStart = DateTime.Now;
    }

    /// <summary>
    /// Without a stored start, a new window begins. Otherwise time becomes the seconds since the
    /// stored start and the start is rebuilt from it. Past 10800 seconds, a new window begins.
    /// </summary>
    void CheckTime()
    {
        if (!PlayerPrefs.HasKey(PP_TIMESINCELASTENTER))
        {
            SetNewQuestsAvailable();
            return;
        }
        time = QuestItem.ParseTime(PP_TIMESINCELASTENTER);
        _windowStart = DateTime.Now.AddSeconds(-time);
        if (time > timeInHoursQuestAvailable * 3600f)
        {
            SetNewQuestsAvailable();
            return;
        }
    }

    /// <summary>
    /// Seconds elapsed in the current window; refreshed from _windowStart on focus changes and on
    /// disable.
    /// </summary>
    public float time;
    /// <summary>When the current window started, once CheckTime has read it; time is counted from it at the end.</summary>
    DateTime _windowStart;
    /// <summary>
    /// Decodes the DateTime stored under key s, written as ToBinary().ToString(), and returns the
    /// seconds from it to now. A missing key gives 0.
    /// </summary>
    public static float ParseTime(string s)
    {
        if (PlayerPrefs.HasKey(s))
        {
            var now = DateTime.Now;
            var previousTime = Convert.ToInt64(PlayerPrefs.GetString(s));
            DateTime dateTime2 = DateTime.FromBinary(previousTime);
            TimeSpan ts = now.Subtract(dateTime2);
            return (float)ts.TotalSeconds;
        }
        else
        {
            return 0;
        }
    }

    private void OnDisable()
    {
        // The time in the window includes this session.
        if (_windowStart != default(DateTime)) time = (float)DateTime.Now.Subtract(_windowStart).TotalSeconds;
        // After a new window or any quest done, the done count is added to the stored count and
        // saved, but only once the second-tutorial key exists; 1 stored and 1 done saves 2.
        if (newQuestsAvailable || numberOfQuestsDone > 0)
        {
            if (PlayerPrefs.HasKey("ppSecondTutorial"))
            {
                int questsLeft = PlayerPrefs.GetInt(PP_QUESTSAVAILABLE);
                numberOfQuestsDone += questsLeft;
                PlayerPrefs.SetInt(PP_QUESTSAVAILABLE, numberOfQuestsDone);
            }
        }

        if (PlayerPrefs.HasKey("pppushNotif") && PlayerPrefs.HasKey("ppSecondTutorial"))
        {
            // Saves the window start as now minus time, so the next CheckTime rebuilds the same
            // start.
            PlayerPrefs.SetString(PP_TIMESINCELASTENTER, DateTime.Now.AddSeconds(-time).ToBinary().ToString());

            // Computes the remaining window seconds. With time at 9000, this is 1800, so a
            // reminder fires in 30 minutes. Below 600 seconds, such as at time 10500, no reminder
            // is scheduled.
            float timeToNotify = timeInHoursQuestAvailable * 3600 - time;
            if (timeToNotify >= 10 * 60)
            {
                // Cancelling id 4 first keeps a single pending reminder; the travel quest uses id
                // 3.
                Assets.SimpleAndroidNotifications.NotificationManager.Cancel(4);
                Assets.SimpleAndroidNotifications.NotificationManager.SendCustom
                (new Assets.SimpleAndroidNotifications.NotificationParams
                {
                    Id = 4,
                    Delay = TimeSpan.FromSeconds(timeToNotify),
                    LargeIcon = "app_icon",
                    Title = "New quests are available! ",
                    Message = "Citizens need your help! ",
                    SmallIcon = Assets.SimpleAndroidNotifications.NotificationIcon.Star,
                    SmallIconColor = Color.white,
                });
            }
        }
    }

    /// <summary>
    /// Refreshes time, and when focus is lost and notifications are on, schedules the same reminder
    /// as OnDisable; nothing is written to PlayerPrefs here.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        if (_windowStart != default(DateTime)) time = (float)DateTime.Now.Subtract(_windowStart).TotalSeconds;
        if (PlayerPrefs.HasKey("pppushNotif") && !hasFocus)
        {
            float timeToNotify = timeInHoursQuestAvailable * 3600 - time;
            if (timeToNotify >= 10 * 60)
            {
                Assets.SimpleAndroidNotifications.NotificationManager.Cancel(4);
                Assets.SimpleAndroidNotifications.NotificationManager.SendCustom
                (new Assets.SimpleAndroidNotifications.NotificationParams
                {
                    Id = 4,
                    Delay = TimeSpan.FromSeconds(timeToNotify),
                    LargeIcon = "app_icon",
                    Title = "New quests are available! ",
                    Message = "Citizens need your help! ",
                    SmallIcon = Assets.SimpleAndroidNotifications.NotificationIcon.Star,
                    SmallIconColor = Color.white,
                });
            }
        }
    }
}
