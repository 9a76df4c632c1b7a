/*
 * Sets the rotation speed for each new level from the furthest level reached and a player type
 * based on losses. Each win on the first 20 levels stores that level's loss count once and adds it
 * to a running total in PlayerPrefs. Once level 20 is stored, SetPlayerType puts the player in one
 * of three types and SetSpeed raises the speed linearly from minVel. Remote settings can replace
 * each tuning value and reapply the speed.
 */
using UnityEngine;
using thelab.mvc;

public class SpeedManager : Controller<TeldefenApp>
{
    const string PP_LASTLEVEL = "lostOnLevel";
    const string PP_ROTSPEED = "rotatingSpeed";

    const string PP_TOTALLOST = "totalLost";
    /// <summary>
    /// Losses on the current level; reset at each new level.
    /// </summary>
    int loses = 0;
    bool trigger = false;
    /// <summary>
    /// Stays -1 until SetPlayerType finds level 20 stored; once set, it is not recomputed.
    /// </summary>
    int type = -1;

    /// DEFAULTS:

    float minVel;
    float defaultMinVel = 150;
    float maxVel;
    float defaultMaxVel = 220;

    int lvlForEasy;
    int defaultlvlForEasy = 450;
    int lvlForNormal;
    int defaultlvlForNormal = 225;
    int lvlForHard;
    int defaultlvlForHard = 120;

    int avrgLoseEasy;
    int defaultAvrgLoseEasy = 2;
    int avrgLoseNormal;
    int defaultAvrgLoseNormal = 1;

    private void Start()
    {
        avrgLoseEasy = defaultAvrgLoseEasy;
        avrgLoseNormal = defaultAvrgLoseNormal;
        minVel = defaultMinVel;
        maxVel = defaultMaxVel;
        lvlForEasy = defaultlvlForEasy;
        lvlForNormal = defaultlvlForNormal;
        lvlForHard = defaultlvlForHard;

        // GET REMOTE CONFIG:
        RemoteSettings.Updated += HandleRemoteUpdate;
    }

    /// <summary>
    /// Unsubscribes so the remote settings event does not call into a destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        RemoteSettings.Updated -= HandleRemoteUpdate;
    }
	
    public override void OnNotification(string p_event, Object p_target, params object[] p_data)
    {
        switch (p_event)
        {
            case "start_new_level":
                loses = 0;
                SetSpeed();
                break;

            case "lost":
                loses++;
                break;

            case "win":
                if (app.model.currrentNumberOfLevel <= 20)
                {
                   SetLoses();
                }
                break;
        }
    }

    private void SetSpeed()
    {
        if(Constants.Instance.maxLevel > 20)
        {
            if (type == -1)
                SetPlayerType();
            // Type 1 reaches maxVel at lvlForHard, type 2 at lvlForNormal and type 3 at
            // lvlForEasy, counted from level 20; type -1 leaves a at 0 and so minVel. With
            // defaults and type 2, a = 70 / 205 ≈ 0.341, so maxLevel 50 gives about 160.2; there
            // is no cap at maxVel.
            float a = 0;
            if (type == 1)
                a = (maxVel - minVel) / (lvlForHard - 20);
            else if (type == 2)
                a = (maxVel - minVel) / (lvlForNormal - 20);
            else if (type == 3)
                a = (maxVel - minVel) / (lvlForEasy - 20);

            float newVelocity = minVel + a * (Constants.Instance.maxLevel - 20);

            app.model.rotateVelocity = newVelocity;
        }
        else
        {
            app.model.rotateVelocity = minVel;
        }
        
    }

    /// <summary>
    /// Only the first win of a level is stored, under a key such as "lostOnLevel20"; later wins
    /// change neither count.
    /// </summary>
    private void SetLoses()
    {
        if (PlayerPrefs.HasKey(PP_LASTLEVEL + Constants.Instance.currentLevel))
        {
            return;
        }
        else
        {
            PlayerPrefs.SetInt(PP_LASTLEVEL + Constants.Instance.currentLevel, loses);
            int result = PlayerPrefs.GetInt(PP_TOTALLOST, 0);
            result += loses;
            PlayerPrefs.SetInt(PP_TOTALLOST, result);
        }
    }
   
    private void SetPlayerType()
    {
        if (PlayerPrefs.HasKey("lostOnLevel20"))
        {
            int result = PlayerPrefs.GetInt(PP_TOTALLOST, 0);
            // Divides two ints before the float conversion, so 35 total losses give 1, which with
            // defaults is not below 1 but is below 2, giving type 2.
            float averageLoses = result / 20;

            if (averageLoses < avrgLoseNormal)
            {
                type = 1;
            }
            else if (averageLoses < avrgLoseEasy)
            {
                type = 2;
            }
            else
            {
                type = 3;
            }

            // The type is reported to analytics once, guarded by its own PlayerPrefs flag.
            if (!PlayerPrefs.HasKey("speedtypeAnal"))
            {
                PlayerPrefs.SetInt("speedtypeAnal", 1);
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("speedType", type);
            }
        }
    }

    /// <summary>
    /// Missing remote keys fall back to the defaults, and the speed is reapplied at once.
    /// </summary>
    void HandleRemoteUpdate()
    {
        minVel = RemoteSettings.GetFloat("minRotateVelocity", defaultMinVel);

        maxVel = RemoteSettings.GetFloat("maxRotateVelocity", defaultMaxVel);

        lvlForEasy = RemoteSettings.GetInt("maxLevelVelocityEasy", defaultlvlForEasy);

        lvlForNormal = RemoteSettings.GetInt("maxLevelVelocityNormal", defaultlvlForNormal);

        lvlForHard = RemoteSettings.GetInt("maxLevelVelocityHard", defaultlvlForHard);

        avrgLoseEasy = RemoteSettings.GetInt("avrgLoseForEasy", defaultAvrgLoseEasy);

        avrgLoseNormal = RemoteSettings.GetInt("avrgLoseForNormal", defaultAvrgLoseNormal);

        SetSpeed();
    }
}
