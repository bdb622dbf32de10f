// Stand-in for the StartApp plugin's StartAppWrapper: loadAd loads an ad (loaded on a later frame);
// onBackPressed shows the loaded ad, which closes again, and answers false so the caller goes on to quit.
using StandIns;
using UnityEngine;

namespace StartApp
{
    public static class StartAppWrapper
    {
        static bool loaded;

        public static void loadAd()
        {
            Debug.Log("[Ads] StartApp ad loading");
            Later.Run(() => { loaded = true; Debug.Log("[Ads] StartApp ad loaded"); });
        }

        public static bool onBackPressed(string gameObjectName)
        {
            if (loaded)
            {
                loaded = false;
                Debug.Log("[Ads] StartApp back ad shown");
                Debug.Log("[Ads] StartApp back ad closed");
            }
            return false;
        }
    }
}
