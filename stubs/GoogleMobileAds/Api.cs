// Stand-in for GoogleMobileAds.Api (AdMob, legacy API incl. RewardBasedVideoAd): loads report loaded on a
// later frame; a shown interstitial reports closed, a shown rewarded video reports rewarded then closed, on a
// later frame; a banner shows once loaded and goes away on Destroy; a destroyed interstitial reports nothing
// more. Every step logs an "[Ads]" line.
using System;
using StandIns;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    /// <summary>
    /// It carries no Type or Amount, unlike AdMob's Reward.
    /// </summary>
    public class Reward : EventArgs
    {
    }

    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        /// <summary>
        /// OnAdFailedToLoad is never raised in this stub, unlike AdMob, where a load can fail, for
        /// example when no ad is available.
        /// </summary>
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        bool destroyed;

        /// <summary>
        /// The ad unit id, size and position are ignored.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("[Ads] banner loading");
            Later.Run(() => { if (!destroyed) Later.Raise(OnAdLoaded, this, EventArgs.Empty); });
        }

        public void Show() => Debug.Log("[Ads] banner shown");

        public void Destroy()
        {
            destroyed = true;
            Debug.Log("[Ads] banner hidden");
        }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;
        bool loaded, destroyed;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("[Ads] interstitial loading");
            Later.Run(() => { if (destroyed) return; loaded = true; Later.Raise(OnAdLoaded, this, EventArgs.Empty); });
        }

        public void Destroy() => destroyed = true;

        public void Show()
        {
            if (!loaded) { Debug.Log("[Ads] interstitial not loaded"); return; }
            loaded = false;
            Debug.Log("[Ads] interstitial shown");
            Later.Run(() =>
            {
                Debug.Log("[Ads] interstitial closed");
                Later.Raise(OnAdClosed, this, EventArgs.Empty);
            });
        }
    }

    public class RewardBasedVideoAd
    {
        static readonly RewardBasedVideoAd instance = new RewardBasedVideoAd();
        public static RewardBasedVideoAd Instance => instance;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<Reward> OnAdRewarded;
        bool loaded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            Debug.Log("[Ads] rewarded video loading");
            Later.Run(() => { loaded = true; Later.Raise(OnAdLoaded, this, EventArgs.Empty); });
        }

        public bool IsLoaded() => loaded;

        /// <summary>Watched to the end: rewarded, then closed (next frame).</summary>
        public void Show()
        {
            if (!loaded) { Debug.Log("[Ads] rewarded video not loaded"); return; }
            loaded = false;
            Debug.Log("[Ads] rewarded video shown");
            Later.Run(() =>
            {
                Debug.Log("[Ads] rewarded video watched");
                Later.Raise(OnAdRewarded, this, new Reward());
                Debug.Log("[Ads] rewarded video closed");
                Later.Raise(OnAdClosed, this, EventArgs.Empty);
            });
        }
    }
}
