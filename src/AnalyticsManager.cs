/*
 * Sends GameAnalytics design events for level losses, wins, boost use and app focus changes,
 * reacting to notifications that arrive through OnNotification. The loses counter counts failed
 * attempts; a win sends it and resets it to 0. Focus changes send it unchanged. Each event name
 * ends with the current level number from Constants.Instance.
 */
using UnityEngine;
using thelab.mvc;
using GameAnalyticsSDK;

public class AnalyticsManager : Controller<TeldefenApp>
{
    const string levelPassed = "levelPassed";
    const string LEVELOPENED = "levelOpened";
    const string REWIND = "rewindBoost";
    const string SLOW = "slowBoost";
    const string ERASER = "eraserBoost";

    int loses;

	// Use this for initialization
	void Start ()
    {
        
	}

    public override void OnNotification(string p_event, Object p_target, params object[] p_data)
    {
        switch (p_event)
        {
            case Events.LOST:
                // Counts every loss until the next win, across level attempts.
                loses++;
                // Sent only when energy is 0 or below after a loss; for example, a loss on level 7
                // with no energy sends "levels:zeroEnergy:level:7".
                if (Constants.Instance.energy <= 0)
                    GameAnalytics.NewDesignEvent("levels:zeroEnergy:level:" + Constants.Instance.currentLevel);
                break;

            case Events.WIN:
                // Two losses and then a win on level 3 send value 2 for level 3; the counter then
                // restarts at 0.
                GameAnalytics.NewDesignEvent("levels:winWithLoses:level:" + Constants.Instance.currentLevel, loses);
                loses = 0;
                break;

            case Events.REWIND_START:
                // The value sent is the player's current rewind boost count held by Constants.
                GameAnalytics.NewDesignEvent("levels:rewindBoostUsed:level:" + Constants.Instance.currentLevel, Constants.Instance.rewindBoost);
                break;

            case Events.ERASE:
                GameAnalytics.NewDesignEvent("levels:eraseBoostUsed:level:" + Constants.Instance.currentLevel, Constants.Instance.eraserBoost);
                break;

            case Events.SLOW_START:
                GameAnalytics.NewDesignEvent("levels:slowBoostUsed:level:" + Constants.Instance.currentLevel, Constants.Instance.slowBoost);
                break;
        }

    }

    void OnApplicationFocus(bool hasFocus)
    {
        if (!hasFocus)
        {
            // Losing focus and regaining it each send the loss count for the current level without
            // resetting it.
            GameAnalytics.NewDesignEvent("levels:exited:level:" + Constants.Instance.currentLevel, loses);
        }
        else
        {
            GameAnalytics.NewDesignEvent("levels:returned:level:" + Constants.Instance.currentLevel, loses);
        }
    }
}
