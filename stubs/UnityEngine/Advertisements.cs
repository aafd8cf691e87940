// Stand-in for Unity Ads (UnityEngine.Advertisements), an ad service: not Unity Ads. No ad is shown; the video "plays".
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        private static string _gameId;

        public static ShowResult NextResult = ShowResult.Finished;

        public static bool isSupported
        {
            get { return true; }
        }

        public static void Initialize(string appId, bool testMode)
        {
            _gameId = appId;
        }

        public static bool IsReady()
        {
            return !string.IsNullOrEmpty(_gameId);
        }

        public static void Show(string zoneId, ShowOptions options)
        {
            if (options != null && options.resultCallback != null)
            {
                // Calls back before Show returns; Unity Ads calls back only after the ad closes.
                options.resultCallback(NextResult);
            }
        }

        internal static void Reset()
        {
            _gameId = null;
            NextResult = ShowResult.Finished;
        }
    }
}
