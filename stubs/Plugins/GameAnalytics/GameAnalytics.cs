// Stand-in for the GameAnalytics SDK component: records each event it is handed (RecordedEvents) and logs it; nothing is sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public class GameAnalytics : MonoBehaviour
    {
        // Host-facing: e.g. "design:Shop:Buy:3" or "progression:Complete:World1:Level2:120".
        public static readonly List<string> RecordedEvents = new List<string>();

        public static void NewDesignEvent(string eventName)
        {
            Record("design:" + eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Record("design:" + eventName + ":" + eventValue.ToString(CultureInfo.InvariantCulture));
        }

        // The status enum (GAProgressionStatus) lives in the game's files, so it is taken as Enum here.
        public static void NewProgressionEvent(Enum progressionStatus, string progression01)
        {
            Record("progression:" + progressionStatus + ":" + progression01);
        }

        public static void NewProgressionEvent(Enum progressionStatus, string progression01, int score)
        {
            Record("progression:" + progressionStatus + ":" + progression01 + ":" + score);
        }

        public static void NewProgressionEvent(Enum progressionStatus, string progression01, string progression02)
        {
            Record("progression:" + progressionStatus + ":" + progression01 + ":" + progression02);
        }

        public static void NewProgressionEvent(Enum progressionStatus, string progression01, string progression02, int score)
        {
            Record("progression:" + progressionStatus + ":" + progression01 + ":" + progression02 + ":" + score);
        }

        public static void NewProgressionEvent(Enum progressionStatus, string progression01, string progression02, string progression03)
        {
            Record("progression:" + progressionStatus + ":" + progression01 + ":" + progression02 + ":" + progression03);
        }

        public static void NewProgressionEvent(Enum progressionStatus, string progression01, string progression02, string progression03, int score)
        {
            Record("progression:" + progressionStatus + ":" + progression01 + ":" + progression02 + ":" + progression03 + ":" + score);
        }

        /// <summary>
        /// Every string is stored and logged as given, with no checks. The real SDK validates event
        /// ids and drops those it rejects.
        /// </summary>
        private static void Record(string gameEvent)
        {
            RecordedEvents.Add(gameEvent);
            Debug.Log("GameAnalytics: " + gameEvent);
        }
    }
}
