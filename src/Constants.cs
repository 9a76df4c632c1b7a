/*
 * Holds player progress and resources (energy, money, boosts, levels and stars) and writes each
 * change to PlayerPrefs. It also refills energy over real time. Instance creates the component and
 * calls Init, which loads saved values or writes defaults; Start then runs the energy and
 * play-time timers. On pause and quit, the time already spent toward the next refill is saved as a
 * backdated timestamp, and StartEnergyTime reads it on the next start to grant refills earned
 * while away. OnStatChange is raised after energy, money or max energy change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.SimpleAndroidNotifications;

using Random = UnityEngine.Random;

public delegate void OnStatChange();

public class Constants : MonoBehaviour
{

    /// <summary>
    /// Never searches the scene, and Awake does not set _instance, so only the object created here
    /// is ever returned.
    /// </summary>
    public static Constants Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject();
                go.name = "Constants";
                _instance = go.AddComponent<Constants>();

                _instance.Init();
            }

            return _instance;
        }
    }

    public event OnStatChange OnStatChange;

    /// <summary>
    /// Refill rule: every 30 minutes adds 5 energy, up to MaxEnergy.
    /// </summary>
    public const int NumberOfEnergiesPerTime = 5;
    public const int NumberOfTimePerEnergy = 30;

    public const int MinutesToSpeedUpQuestForAd = 20;
    public const int PriceFor10MinSpeedUpQuest = 3;

    public const int NumberOfEnergiesForFacebook = 5;

    public int energy;
    /// <summary>
    /// Loaded from the "MaxEnergy" pref in Init; until that pref exists, remote "startMaxEnergy"
    /// can replace it.
    /// </summary>
    public int MaxEnergy = 10;
    public int defaultMaxEnergy = 10;

    public int money;
    public int currentLevel;
    public int maxLevel;

    public int rewindBoost;
    public int slowBoost;
    public int eraserBoost;

    public int totalNumberOfLevels;

    [HideInInspector]
    public bool[] playedLevels;
    public int[] numberOfStarsOnLevel;

    public int totalNumberOfStars;
    public int lastPlayedLevel;
    public int lastEnteredLevel;


    static Constants _instance;

    private bool isInited;
    /// <summary>
    /// Seconds spent toward the next refill, held at 0 while energy is at or above the cap.
    /// </summary>
    public float secondsToGetEnergy;

	public Transform MapCurrentLvlPos;
	public Transform MapLastLvlPos;

    void Awake()
    {
        DontDestroyOnLoad(this);

        Application.targetFrameRate = 60;
    }

	public bool ArmyTutorial;

	public const string PP_ArmyTutor = "armytutor";
    public const string PP_TIMEOFLASTSHOWOFFERBIG = "timeOfLastOfferBig";
	public const string PP_TIMEOFLASTSHOWOFFERENERGY = "timeOfLastOfferEnergy";
    public const string PP_LASTENTEREDGAME = "pplastEntered";
    public const string PP_PUSHNOTIF = "pppushNotif";
    public float totalTimeInGame;
    bool inited;


    // Use this for initialization
    void Start()
    {
        // Written on every start, so the HasKey check in OnApplicationQuit passes whenever Start
        // has run.
        PlayerPrefs.SetInt(PP_PUSHNOTIF, 1);
        // Instance usually calls Init first, so this call is skipped.
        if(!inited)
        {
            Init();
        }

        RemoteSettings.Updated += HandleRemoteUpdate;

        StartEnergyTime();
        StartCoroutine(GameTimer());
    }

    IEnumerator GameTimer()
    {
        // Resumes from the saved whole seconds and adds unscaled frame time once per frame.
        totalTimeInGame = PlayerPrefs.GetInt(PP_LASTENTEREDGAME);

        while(true)
        {
            totalTimeInGame += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }
    }

    void StartEnergyTime()
    {
        if (PlayerPrefs.HasKey("dateTimeConstants"))
        {
            DateTime CurrentTime = DateTime.Now;

            // Stored with DateTime.ToBinary and already backdated by the refill progress at save
            // time.
            long temp = Convert.ToInt64(PlayerPrefs.GetString("dateTimeConstants"));
            DateTime oldDate = DateTime.FromBinary(temp);

            TimeSpan differenceTime = CurrentTime.Subtract(oldDate);

            int inGameSeconds = (int)differenceTime.TotalSeconds;
            // Example: 5700 s away gives 5700 / 60 / 30 = 3 refills, 15 energy, and 5700 % 1800 =
            // 300 s carried into the timer.
            int numberOfEnergy = (inGameSeconds / 60 / NumberOfTimePerEnergy) * NumberOfEnergiesPerTime;
            int inGameSecondsTotal = inGameSeconds % (NumberOfTimePerEnergy * 60);

            if (inGameSeconds / 60 >= NumberOfTimePerEnergy)
            {
                // notOver caps the grant at MaxEnergy.
                ChangeEnergy(numberOfEnergy, true);
            }
            else
            {
                // Under 30 minutes away, all elapsed time counts toward the next refill.
                inGameSecondsTotal = inGameSeconds;
            }

            secondsToGetEnergy = inGameSecondsTotal;
        }

        StartCoroutine(EnergyTimer());
    }

    IEnumerator EnergyTimer()
    {
        while (true)
        {
            // At the cap the timer stays at 0, so a refill only counts time spent below the cap.
            if (energy >= MaxEnergy)
            {
                secondsToGetEnergy = 0;
            }

            secondsToGetEnergy += Time.unscaledDeltaTime;

            // Each 1800 s of unscaled time adds 5 energy and restarts the count.
            if (secondsToGetEnergy / 60 >= NumberOfTimePerEnergy)
            {
                secondsToGetEnergy = 0;
                ChangeEnergy(NumberOfEnergiesPerTime, true);
            }

            yield return new WaitForEndOfFrame();
        }
    }

    void OnApplicationQuit()
    {
        // A part refill counts whole: 12 missing energy gives 3 refills, 5400 s; 5 or fewer missing
        // is one refill, 1800 s, too little for the 3600 s cutoff.
        float energyToGain = (MaxEnergy - energy + NumberOfEnergiesPerTime - 1) / NumberOfEnergiesPerTime * NumberOfTimePerEnergy * 60f;
        if (PlayerPrefs.HasKey(PP_PUSHNOTIF) && energyToGain >= 3600)
        {
            // Cancelling id 2 first leaves at most one pending energy notification.
            NotificationManager.Cancel(2);
            NotificationManager.SendCustom(new NotificationParams
            {
                Id = 2,
                Delay = TimeSpan.FromSeconds(energyToGain),
                LargeIcon = "app_icon",
                Title = "The energy is recovered ",
                Message = "Spoody is ready to jump for the new Buttons again!",
                SmallIcon = NotificationIcon.Star,
                SmallIconColor = Color.white,
            });
        }

        // Saves now minus current progress. Example: 600 s into a refill, then away 1200 s, gives
        // 1800 s elapsed on return and one refill.
        PlayerPrefs.SetString("dateTimeConstants", DateTime.Now.AddSeconds(-secondsToGetEnergy).ToBinary().ToString());
        PlayerPrefs.SetInt(PP_LASTENTEREDGAME, (int)totalTimeInGame);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            PlayerPrefs.SetString("dateTimeConstants", DateTime.Now.AddSeconds(-secondsToGetEnergy).ToBinary().ToString());
            PlayerPrefs.SetInt(PP_LASTENTEREDGAME, (int)totalTimeInGame);
            // Saved explicitly because the app may be closed while paused without a quit callback.
            PlayerPrefs.Save();
        }
    }

    public void Init()
    {
        // A missing marker key wipes all prefs once, then sets the marker so later starts keep
        // their data.
        if (!PlayerPrefs.HasKey("RESTARTFULL123"))
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetInt("RESTARTFULL123", 1);
        }

        I2.Loc.LocalizationManager.CurrentLanguage = "English";

        // Level count is the number of assets under Resources/NewLevels.
        totalNumberOfLevels = Resources.LoadAll("NewLevels").Length;

		if (PlayerPrefs.GetInt(PP_ArmyTutor) == 1)
		{
			ArmyTutorial = true;
		}

        inited = true;

        if (PlayerPrefs.HasKey("Energy"))
        {
            energy = PlayerPrefs.GetInt("Energy");
        }
        else
        {
            // Runs before MaxEnergy is read from prefs below, so a new player's energy fills to
            // the field's current value.
            ChangeEnergy(MaxEnergy, true);
        }

        MaxEnergy = PlayerPrefs.GetInt("MaxEnergy", defaultMaxEnergy);

        if (PlayerPrefs.HasKey("Money"))
        {
            money = PlayerPrefs.GetInt("Money");
        }
        else
        {
            ChangeMoney(0);
        }

        if (PlayerPrefs.HasKey("MaxLevel"))
        {
            maxLevel = PlayerPrefs.GetInt("MaxLevel");
        }
        else
        {
            // ChangeMaxLevel stores only values above maxLevel, which starts at 0, so 1 is saved.
            ChangeMaxLevel(1);
        }

        if (PlayerPrefs.HasKey("LastPlayedLevel"))
        {
            // Capped so a saved level beyond the current level count is pulled back to the last
            // level.
            lastPlayedLevel = Mathf.Min(PlayerPrefs.GetInt("LastPlayedLevel"), totalNumberOfLevels);
        }
        else
        {
            lastPlayedLevel = 1;
            PlayerPrefs.SetInt("LastPlayedLevel", 1);
        }

        if (PlayerPrefs.HasKey("LastEnteredLevel"))
        {
            lastEnteredLevel = PlayerPrefs.GetInt("LastEnteredLevel");
        }
        else
        {
            lastEnteredLevel = lastPlayedLevel;
        }

        if (PlayerPrefs.HasKey("RewindBoost"))
        {
            rewindBoost = PlayerPrefs.GetInt("RewindBoost");
        }
        else
        {
            ChangeRewindBoost(1);
        }

        if (PlayerPrefs.HasKey("SlowBoost"))
        {
            slowBoost = PlayerPrefs.GetInt("SlowBoost");
        }
        else
        {
            ChangeSlowBoost(1);
        }

        if (PlayerPrefs.HasKey("EraserBoost"))
        {
            eraserBoost = PlayerPrefs.GetInt("EraserBoost");
        }
        else
        {
            ChangeEraserBoost(1);
        }

        // Indexed by level number, which runs from 1 to totalNumberOfLevels.
        playedLevels = new bool[totalNumberOfLevels + 1];
        numberOfStarsOnLevel = new int[totalNumberOfLevels + 1];

        // The "PlayedLevels" marker means per-level keys were written before; index 0 is read and
        // summed like the rest.
        if (PlayerPrefs.HasKey("PlayedLevels"))
        {
            for (int i = 0; i <= totalNumberOfLevels; i++)
            {
                if (PlayerPrefs.GetInt("PlayedLevel" + i) == 1)
                {
                    numberOfStarsOnLevel[i] = PlayerPrefs.GetInt("NumberOfStars" + i);
                    playedLevels[i] = true;
                }
                else
                {
                    playedLevels[i] = false;
                    numberOfStarsOnLevel[i] = 0;
                }

                totalNumberOfStars += numberOfStarsOnLevel[i];
            }
        }
        else
        {
            // Only star keys are written; "PlayedLevel" keys stay unset and read as 0 later.
            PlayerPrefs.SetInt("PlayedLevels", 1);
            for (int i = 0; i <= totalNumberOfLevels; i++)
            {
                PlayerPrefs.SetInt("NumberOfStars" + i, 0);
                playedLevels[i] = false;
                numberOfStarsOnLevel[i] = 0;
            }
            
        }
    }

    /// <summary>
    /// With notOver, nothing happens at or above the cap, otherwise the sum is clamped: energy 8,
    /// cap 10, +5 gives 10. Without it there is no cap and no lower bound.
    /// </summary>
    public void ChangeEnergy(int val, bool notOver = false)
    {
        if(notOver)
        {
            if(energy >= MaxEnergy)
            {
                return;
            }
            energy += val;
            if(energy > MaxEnergy)
            {
                energy = MaxEnergy;
            }
        }
        else
        {
            energy += val;
        }
        
        PlayerPrefs.SetInt("Energy", energy);
        if (OnStatChange != null) OnStatChange();
    }

    public void ChangeMoney(int val)
    {
        money += val;
        PlayerPrefs.SetInt("Money", money);
        if (OnStatChange != null) OnStatChange();
    }

    public void ChangeMaxEnergy(int val)
    {
        MaxEnergy += val;
        PlayerPrefs.SetInt("MaxEnergy", MaxEnergy);
        if(OnStatChange != null) OnStatChange();
    }

    public void ChangeMaxLevel(int val)
    {
        // Only raises the stored level; lower values are ignored and no OnStatChange is raised.
        if(val > maxLevel)
        {
            maxLevel = val;
            PlayerPrefs.SetInt("MaxLevel", maxLevel);
        }
    }

    /// <summary>
    /// Boost changes have no bounds and raise no OnStatChange.
    /// </summary>
    public void ChangeRewindBoost(int val)
    {
        rewindBoost += val;
        PlayerPrefs.SetInt("RewindBoost", rewindBoost);
    }

    public void ChangeSlowBoost(int val)
    {
        slowBoost += val;
        PlayerPrefs.SetInt("SlowBoost", slowBoost);
    }

    public void ChangeEraserBoost(int val)
    {
        eraserBoost += val;
        PlayerPrefs.SetInt("EraserBoost", eraserBoost);
    }


    public bool IsLevelPlayed(int number)
    {
        // number must be between 0 and totalNumberOfLevels; the arrays exist only after Init.
        return playedLevels[number];
    }

    /// <summary>
    /// Marks the level as passed; LastPlayedLevel, the map's current level, becomes the next one.
    /// </summary>
    public void SetLevelAsPlayed(int number)
    {
        PlayerPrefs.SetInt("PlayedLevel" + number, 1);
        playedLevels[number] = true;
        // The map always has a current level: after the last one it stays the current one.
        SetLevelAsLastPlayed(Mathf.Min(number + 1, totalNumberOfLevels));
    }

    public void SetLevelStars(int number, int stars)
    {
        // Overwrites the stored stars without comparing them with the previous value.
        PlayerPrefs.SetInt("NumberOfStars" + number, stars);
        numberOfStarsOnLevel[number] = stars;

        // Recomputed from all levels, so replaying a level replaces its stars rather than adding
        // them twice.
        totalNumberOfStars = 0;
        for (int i = 0; i <= totalNumberOfLevels; i++)
        {
            totalNumberOfStars += numberOfStarsOnLevel[i];
        }
    }

    public int GetStarsOnLevel(int number)
    {
        return numberOfStarsOnLevel[number];
    }

    public void SetLevelAsLastPlayed(int number)
    {
        PlayerPrefs.SetInt("LastPlayedLevel", number);
        lastPlayedLevel = number;
    }

    public void SetLevelAsLastEntered(int number)
    {
        PlayerPrefs.SetInt("LastEnteredLevel", number);
        lastEnteredLevel = number;
    }

    void HandleRemoteUpdate()
    {
        // Remote start energy applies only until ChangeMaxEnergy has saved a "MaxEnergy" pref.
        if (!PlayerPrefs.HasKey("MaxEnergy"))
        {
            MaxEnergy = RemoteSettings.GetInt("startMaxEnergy", defaultMaxEnergy);

            if (OnStatChange != null) OnStatChange();
        }
    }

}
