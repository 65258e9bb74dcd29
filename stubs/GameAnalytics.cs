// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): an analytics service, not rebuilt. Nothing is
// sent; each call is printed on one line.
using System;
using System.Globalization;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Undefined, Start, Complete, Fail }

    public static class GameAnalytics
    {
        public static void Initialize() => Console.WriteLine("GameAnalytics Initialize");

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03 = null) =>
            Console.WriteLine($"GameAnalytics Progression {progressionStatus}:{progression01}:{progression02}" + (progression03 == null ? "" : ":" + progression03));

        public static void NewDesignEvent(string eventName, float eventValue) =>
            Console.WriteLine("GameAnalytics Design " + eventName + " " + eventValue.ToString(CultureInfo.InvariantCulture));
    }
}
