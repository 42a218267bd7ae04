// Plain stand-in for the Unity Ads service, written for this project's scripts; not that service's code.
// No ad is fetched or drawn: an ad is ready once Initialize has been called, and Show logs the ad and
// calls the result callback with Finished at once.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Finished,
        Skipped,
        Failed,
    }

    public class ShowOptions
    {
        public bool pause;
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        private static bool initialized;

        public static bool allowPrecache { get; set; }

        public static void Initialize(string appId, bool testMode)
        {
            initialized = true;
        }

        public static bool isReady(string zone)
        {
            return initialized;
        }

        public static void Show(string zone, ShowOptions options)
        {
            if (!initialized)
            {
                Debug.LogError("Unity Ads: not initialized");
                if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Failed);
                return;
            }
            Debug.Log("Unity Ads: ad shown");
            if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
        }
    }
}
