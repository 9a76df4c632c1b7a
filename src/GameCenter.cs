using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using System;

public class GameCenter : MonoBehaviour {
    void Start() {
        if (Constants.Instance.maxLevel >= 3) {
            return;
        }
    }

    private void ProcessAuthentication(bool success) {

    }

    /// <summary>
    /// Reports 100% progress for every achievement whose PlayerPrefs key equals 1. Keys are the
    /// enum names.
    /// </summary>
    private void ProcessLoadedAchievements(IAchievement[] achievements) {
        foreach (AchievmentEnum name in Enum.GetValues(typeof(AchievmentEnum))) {
            if (PlayerPrefs.GetInt(name.ToString()) == 1) {
                Social.ReportProgress(name.ToString(), 100, null);
            }
        }
    }

    public void OnClick() {
        // The achievemnts4 counter is submitted as the "totalJumps" score before the achievements
        // UI opens.
        Social.ReportScore(PlayerPrefs.GetInt(AchievmentEnum.achievemnts4.ToString()), "totalJumps", null);
        Social.ShowAchievementsUI();
    }
    
}

public enum AchievmentEnum {
    achievemnts1,
    achievemnts2,
    achievemnts3,
    achievemnts4,
    achievemnts5,
    achievemnts6,
    achievemnts7,
    achievemnts8,
    achievemnts9,
    achievemnts10,
    achievemnts11,
    achievemnts12,
    achievemnts13,
    achievemnts14,
    achievemnts15,
    achievemnts16,
    achievemnts17,
    achievemnts18,
    achievemnts19
}
