using UnityEngine;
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
        // The jumps counter that Achievments saves is submitted as the "totalJumps" score before
        // the achievements UI opens.
        Social.ReportScore(PlayerPrefs.GetInt(Achievments._jumpsString), "totalJumps", null);
        Social.ShowAchievementsUI();
    }
    
}
