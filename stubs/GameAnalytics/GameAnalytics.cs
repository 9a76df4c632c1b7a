// Stand-in for the GameAnalytics SDK: each call is logged, nothing is sent.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAGender { Undefined, male, female }

    public static class GameAnalytics
    {
        /// <summary>
        /// Each call here only logs; no event or user field is sent.
        /// </summary>
        public static void NewDesignEvent(string eventName) => Debug.Log("GameAnalytics " + eventName);
        public static void NewDesignEvent(string eventName, float eventValue) => Debug.Log("GameAnalytics " + eventName + " " + eventValue);
        public static void SetFacebookId(string facebookId) => Debug.Log("GameAnalytics.SetFacebookId " + facebookId);
        public static void SetGender(GAGender gender) => Debug.Log("GameAnalytics.SetGender " + gender);
    }
}
