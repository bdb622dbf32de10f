// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK.GameAnalytics): progression events go to Debug.Log.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Start, Complete }

    public class GameAnalytics
    {
        /// <summary>
        /// Only logs; the SDK sends the event to GameAnalytics.
        /// </summary>
        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01) =>
            Debug.Log($"[GameAnalytics] progression {progressionStatus} {progression01}");

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score) =>
            Debug.Log($"[GameAnalytics] progression {progressionStatus} {progression01} score {score}");
    }
}
