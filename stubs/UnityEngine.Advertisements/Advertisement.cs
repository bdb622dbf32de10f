// Stand-in for Unity Ads (UnityEngine.Advertisements, 3.x API): the service is initialised with the app, so
// every placement is ready; Show logs the video and, when options are given, reports ShowResult.Finished
// (watched to the end) through resultCallback on a later frame.
using System;
using StandIns;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool IsReady() => true;
        public static bool IsReady(string placementId) => true;

        public static void Show() => Show("video", null);

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("[Ads] Unity video shown (" + placementId + ")");
            Later.Run(() =>
            {
                Debug.Log("[Ads] Unity video finished (" + placementId + ")");
                var callback = showOptions?.resultCallback;
                if (callback != null && !(callback.Target is Object o && o == null)) callback(ShowResult.Finished);
            });
        }
    }
}
