/*
 * Runs the game's ads from one persistent object. A polling coroutine keeps an AdMob banner only
 * in the level scene and stops for good once ads are removed. Rewarded requests try a preloaded
 * AdMob rewarded video and fall back to a Unity Ads placement. Results from either path go through
 * RewardPlayer, which reads the reward type stored just before the request, and are then announced
 * on the static VideoAdWatched, VideoAdClosed and VideoAdFailed signals. Counters decide when
 * give-up presses start an interstitial and when challenge attempts or classic speed play a plain
 * Unity video.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using SignalsFramework;
using MenuScripts;
using GameControl;

namespace Ads
{
    /// <summary>
    /// Selects which payout RewardPlayer grants once a rewarded video completes.
    /// </summary>
    public enum RewardType {SimpleVideo, DailyReward}
    public class AdsManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to run Awake; any later copy destroys its own GameObject
        /// there.
        /// </summary>
        public static AdsManager Instance { get; private set; }
        //To check, if Player authorizate in this session - for distinguish AdMob Session Id and Start App Session Id
        [HideInInspector]
        public bool AuthInThisSession;
        /// <summary>
        /// True from the moment BannerCor requests a banner until that banner fails to load or is
        /// removed; it stops BannerCor from requesting a second banner while one is pending.
        /// </summary>
        bool adMobBannerIsUse;
        /// <summary>
        /// Session counters that are never reset and are tested modulo the thresholds below; they
        /// persist across scene loads because this object does.
        /// </summary>
        int giveUpBtnAttempts, challengeAttempts;
        /// <summary>
        /// With 2, the 2nd, 4th, 6th give-up presses request an interstitial.
        /// </summary>
        [SerializeField] int giveUpBtnAttemptsToPlayVideoAd = 2;
        /// <summary>
        /// With 4, the 4th, 8th, 12th challenge attempts play a plain Unity video.
        /// </summary>
        [SerializeField] int challengeAttemptsToPlayVideoAd = 4;
        [SerializeField] int classicSpeedToPlayVideoAd = 10;
        [SerializeField] string levelSceneName = "Level_1_Scene";
        [Header("Test Ad Data")]
        [SerializeField]
        string testDeviceId = "YOUR_TEST_DEVICE_ID";

        [Header("Banner Ad")]
        [SerializeField]
        private GoogleMobileAds.Api.AdPosition bannerPosition = GoogleMobileAds.Api.AdPosition.Top;
        [SerializeField]
        string bannerAndroidId = "YOUR_ADMOB_BANNER_ANDROID_UNIT_ID";
        [SerializeField]
        string bannerIOSId = "YOUR_ADMOB_BANNER_IOS_UNIT_ID";

        [Header("Interstitial Ad")]
        [SerializeField]
        string interstitialAndroidId = "YOUR_ADMOB_INTERSTITIAL_ANDROID_UNIT_ID";
        [SerializeField]
        string interstitialIOSId = "YOUR_ADMOB_INTERSTITIAL_IOS_UNIT_ID";

        /// <summary>
        /// BannerCor treats null as "no banner yet" and requests one only then.
        /// </summary>
        GoogleMobileAds.Api.BannerView bannerAd;
        GoogleMobileAds.Api.InterstitialAd interstitialAd;
        /// <summary>
        /// Reports whether the latest counted give-up press started an interstitial; it is left
        /// unchanged when ads are removed.
        /// </summary>
        [HideInInspector]
        public bool interstitialAdOn;

        [Header("Video Ad")]
        [SerializeField]
        string videoAndroidId = "YOUR_ADMOB_VIDEO_ANDROID_UNIT_ID";
        [SerializeField]
        string videoIOSId = "YOUR_ADMOB_VIDEO_IOS_UNIT_ID";

        /// <summary>
        /// Written by RequestAdMobVideo or RequestDailyAdMobVideo just before showing, and read by
        /// RewardPlayer when the reward arrives from either AdMob or the Unity fallback.
        /// </summary>
        RewardType _currentRewardType;
        GoogleMobileAds.Api.RewardBasedVideoAd videoAd;
        bool iPhoneX;

        #region Signal and Actions
        /// <summary>
        /// Set when a rewarded load starts and cleared by the loaded or failed handler; while set,
        /// LoadNextVideoAdMob returns early.
        /// </summary>
        bool _isAdMobVidLoading;
        public static readonly Signal VideoAdWatched = new Signal();
        public static readonly Signal VideoAdClosed = new Signal();
        public static readonly Signal VideoAdFailed = new Signal();
        #endregion

        #region Init
        private void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        /// <summary>
        /// Only at a resolution of exactly 2436 by 1125 is the banner loop skipped, so no banner is
        /// ever shown there. The rewarded handlers are attached once here before the first preload
        /// starts.
        /// </summary>
        void Start()
        {
            int width = Screen.currentResolution.width;
            int heigth = Screen.currentResolution.height;

            if(width == 2436 && heigth == 1125)
            {
                iPhoneX = true;
            }

            Debug.Log("Width = " + width + " Heigth = " + heigth);
            
            if(!iPhoneX)
                StartCoroutine(BannerCor());

            videoAd = GoogleMobileAds.Api.RewardBasedVideoAd.Instance;
            videoAd.OnAdClosed += VideoAd_OnAdClosed;
            videoAd.OnAdRewarded += VideoAd_OnAdRewarded;
            videoAd.OnAdFailedToLoad += VideoAd_OnAdFailedToLoad;
            //Preload Mobs
            videoAd.OnAdLoaded += VideoAd_OnAdLoaded;

            //Preload Advmob video
            LoadNextVideoAdMob();
        }
        /// <summary>
        /// Uses the Android video unit id and an empty default request.
        /// </summary>
        void LoadNextVideoAdMob()
        {
            if (_isAdMobVidLoading)
                return;

            string adId = videoAndroidId;
            GoogleMobileAds.Api.AdRequest adRequest =
                new GoogleMobileAds.Api.AdRequest.Builder().Build();

            _isAdMobVidLoading = true;
            videoAd.LoadAd(adRequest, adId);
        }
        #endregion

        #region AdMob - Banner
        /// <summary>
        /// Creates and loads the banner, which is shown only when its loaded event fires; BannerCor
        /// sets adMobBannerIsUse right after this returns.
        /// </summary>
        void RequestAdMobBanner()
        {
            string adId = bannerAndroidId;
            bannerAd = new GoogleMobileAds.Api.BannerView(adId, GoogleMobileAds.Api.AdSize.SmartBanner, bannerPosition);
            bannerAd.OnAdLoaded += BannerAd_OnAdLoaded;
            bannerAd.OnAdFailedToLoad += BannerAd_OnAdFailedToLoad;
            GoogleMobileAds.Api.AdRequest adRequest =
                new GoogleMobileAds.Api.AdRequest.Builder().Build();
            bannerAd.LoadAd(adRequest);
        }
        /// <summary>
        /// bannerAd stays non-null, so BannerCor will not request again until leaving the level
        /// scene destroys the banner and nulls the field.
        /// </summary>
        private void BannerAd_OnAdFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs e)
        {
            Debug.Log("AD MOB BANNER FAILED TO LOAD!");
            adMobBannerIsUse = false;
        }
        private void BannerAd_OnAdLoaded(object sender, System.EventArgs e)
        {
            Debug.Log("AD MOB BANNER SHOW!");
            bannerAd.Show();
        }
        #endregion

        #region AdMob - Video
        void RequestAdMobVideo()
        {
            _currentRewardType = RewardType.SimpleVideo;
            UseAdMobVideo();
        }
        void RequestDailyAdMobVideo()
        {
            _currentRewardType = RewardType.DailyReward;
            UseAdMobVideo();
        }
        /// <summary>
        /// No load starts here, so readiness depends on the preload chain; when AdMob is not ready
        /// the Unity placement is tried instead.
        /// </summary>
        void UseAdMobVideo()
        {
            if(videoAd.IsLoaded() == true)
            {
                videoAd.Show();
            }
            else
            {
                UseUnityVideoAd();
            }
        }
        /// <summary>
        /// The flag must be cleared first, because LoadNextVideoAdMob returns early while it is
        /// set; the retry happens at once with no limit on attempts.
        /// </summary>
        private void VideoAd_OnAdFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs e)
        {
            Debug.Log("AdMob video load failed, attempting to reload");
            _isAdMobVidLoading = false;
            LoadNextVideoAdMob();
        }
        /// <summary>
        /// Starts the next preload as soon as the current video is dismissed.
        /// </summary>
        private void VideoAd_OnAdClosed(object sender, System.EventArgs e)
        {
            Debug.Log("AdMob SKIPED!");
            VideoAdClosed.Fire();
            //Preload next video
            LoadNextVideoAdMob();
        }
        private void VideoAd_OnAdLoaded(object sender, System.EventArgs e)
        {
            Debug.Log("AdMob Ad Loaded");
            _isAdMobVidLoading = false;
        }
        /// <summary>
        /// Pays out, refreshes the menu when in scene 0, then signals listeners.
        /// </summary>
        private void VideoAd_OnAdRewarded(object sender, GoogleMobileAds.Api.Reward e)
        {
            Debug.Log("AdMob REWARD!");
            RewardPlayer();
            ToggleButtons();
            VideoAdWatched.Fire();
        }
        /// <summary>
        /// When the placement is not ready, VideoAdFailed fires so code waiting on a result still
        /// gets one.
        /// </summary>
        void UseUnityVideoAd()
        {
            string placementId = "rewardedVideo";
            ShowOptions showOptions = new ShowOptions()
            {
                resultCallback = VideoAdUnityCallbackHandler
            };

            // Display rewarded ad
            if (Advertisement.IsReady(placementId))
            {
                Advertisement.Show(placementId, showOptions);
            }
            else
            {
                VideoAdFailed.Fire();
            }
        }
        /// <summary>
        /// VIDEO - HANDLE UNITY CALLBACK
        /// </summary>
        void VideoAdUnityCallbackHandler(ShowResult result)
        {
            // Only Finished pays out; Skipped and Failed just raise their signals.
            switch (result)
            {
                case ShowResult.Finished:
                    //  Seen to the end + Reward Coins
                    RewardPlayer();
                    ToggleButtons();
                    VideoAdWatched.Fire();
                    break;
                case ShowResult.Skipped:
                    // Seen, but Skipped
                    Debug.Log("Ad Skipped");
                    VideoAdClosed.Fire();
                    break;
                case ShowResult.Failed:
                    Debug.Log("Ad failed");
                    VideoAdFailed.Fire();
                    break;
            }
        }
        /// <summary>
        /// GET CREDITS - REWARD
        /// </summary>
        void RewardPlayer()
        {
            // The daily branch also stamps LastDailyRewardDate with local time.
            switch (_currentRewardType)
            {
                case RewardType.SimpleVideo:
                    Debug.Log("Ad Finished. Rewarding player...");
                    GameValues.AddCredits(GameConstants.VideoAdReward);
                    UI.PopUpManager.TurnOnWatchAdRewardPopUp(GameConstants.VideoAdReward);
                    break;
                case RewardType.DailyReward:
                    Debug.Log("Daily Ad Finished. Rewarding player...");
                    GameValues.AddCredits(GameConstants.DailyReward);
                    GameValues.LastDailyRewardDate = System.DateTime.Now;
                    UI.PopUpManager.TurnOnWatchAdRewardPopUp(GameConstants.DailyReward);
                    break;
            }
        }
        /// <summary>
        /// TOGGLE BUTTONS - WHEN VIDEO ENDED
        /// </summary>
        void ToggleButtons()
        {
            // Touches MenuController only in the scene at build index 0, where its instance is
            // expected.
            if (SceneManager.GetActiveScene().buildIndex == 0)
            {
                MenuController.Instance.OnGetCreditsBtn();
                MenuController.Instance.OnSettingsBtn(false);
            }
        }
        #endregion

        #region AdMob - Interstitial
        /// <summary>
        /// Any previous interstitial is destroyed before a new one replaces it. The new ad shows
        /// itself from InterstitialAd_OnAdLoaded, and closing it sends the player to the main menu.
        /// </summary>
        void RequestAdMobInterstitial()
        {
            string adId = interstitialAndroidId;

            interstitialAd?.Destroy();
            interstitialAd = new GoogleMobileAds.Api.InterstitialAd(adId);
            interstitialAd.OnAdLoaded += InterstitialAd_OnAdLoaded;
            interstitialAd.OnAdFailedToLoad += InterstitialAd_OnAdFailedToLoad;
            interstitialAd.OnAdClosed += InterstitialAd_OnAdClosed;
            GoogleMobileAds.Api.AdRequest adRequest =
                new GoogleMobileAds.Api.AdRequest.Builder().Build();
            interstitialAd.LoadAd(adRequest);
        }
        private void InterstitialAd_OnAdClosed(object sender, System.EventArgs e)
        {
            Debug.Log("AdMob INTERSTITIAL EXIT!");
            GameOverManager.GoToMainMenu(false);
        }
        /// <summary>
        /// A failed load shows nothing and does not go to the main menu, even though
        /// interstitialAdOn was set to true.
        /// </summary>
        private void InterstitialAd_OnAdFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs e)
        {
            Debug.Log("AdMob INTERSTITIAL LOAD FAILED!");
        }
        private void InterstitialAd_OnAdLoaded(object sender, System.EventArgs e)
        {
            Debug.Log("AdMob INTERSTITIAL SHOW!");
            interstitialAd.Show();
        }
        #endregion

        #region ADS ACTIONS
        /// <summary>
        /// Does nothing when no banner exists, so BannerCor can call it on every tick outside the
        /// level scene.
        /// </summary>
        internal void RemoveAdMobAds()
        {
            if (bannerAd != null)
            {
                bannerAd.Destroy();
                bannerAd = null;
                adMobBannerIsUse = false;
                Debug.Log("Destroy AdMob ads");
            }
        }
        /// <summary>
        /// Ends for good once ads are removed. Otherwise it polls at each wait step, requesting a
        /// banner in the level scene and removing it in any other scene. The tutorial check applies
        /// only when requesting, so an existing banner stays if a tutorial starts.
        /// </summary>
        IEnumerator BannerCor()
        {
            while (true)
            {
                if (GameValues.AdsRemoved == true)
                {
                    RemoveAdMobAds();
                    yield break;
                }
                else
                {
                    //Enable Banner Only in Level Scene
                    if (SceneManager.GetActiveScene().name == levelSceneName)
                    {
                        //Load BannerView, if there is no banner creater yet and no tutorial
                        if (bannerAd == null && GameManager.Instance.IsTutorialActiveNow == false
                            && adMobBannerIsUse == false)
                        {
                            Debug.Log("Request AdMob Banner");
                            RequestAdMobBanner();
                            adMobBannerIsUse = true;
                        }
                    }
                    else
                    {
                        RemoveAdMobAds();
                    }
                }
                yield return Utility.Wait.PointOneSecond;
            }
        }
        /// <summary>
        /// The counter is pre-incremented; with the threshold 2, presses 1, 2, 3 leave 1, 0, 1 as
        /// remainders, so only press 2 requests an interstitial.
        /// </summary>
        public void ShowStartAppInterstitial_byGiveUpBtn()
        {
            if (GameValues.AdsRemoved == true)
                return;
            if(++giveUpBtnAttempts % giveUpBtnAttemptsToPlayVideoAd == 0)
            {
                RequestAdMobInterstitial();
                interstitialAdOn = true;
            }
            else
            {
                interstitialAdOn = false;
            }
        }
        /// <summary>
        /// Plays the default Unity placement with no callback, so no reward or signal follows;
        /// nothing happens when it is not ready.
        /// </summary>
        public void ShowSimpleUnityAd()
        {
            Debug.Log("VIDEO - SIMPLY UNITY AD");
            if(Advertisement.IsReady())
                Advertisement.Show();
        }
        /// <summary>
        /// Despite its name, it tries the AdMob rewarded video first and uses Unity only as the
        /// fallback.
        /// </summary>
        public void ShowRewardedUnityAd()
        {
            Debug.Log("VIDEO - Requested AdMob");
            RequestAdMobVideo();
        }
        /// <summary>
        /// With ads removed, the daily credits and date are granted directly, with no popup, signal
        /// or button toggling.
        /// </summary>
        public void ShowRewardedUnityAdDaily()
        {
            Debug.Log("VIDEO - Requesting daily reward");
            if(GameValues.AdsRemoved)
            {
                GameValues.AddCredits(GameConstants.DailyReward);
                GameValues.LastDailyRewardDate = System.DateTime.Now;
            }
            else
            {
                RequestDailyAdMobVideo();
            }
        }
        public void CheckChallengeAttemptsToPlayVideoAd()
        {
            if (GameValues.AdsRemoved)
                return;
            // Counts only while ads are active, because the early return skips the increment.
            if(++challengeAttempts % challengeAttemptsToPlayVideoAd == 0)
            {
                Debug.Log("<color=magenta>ShowVideoAdMob Challenge</color>");
                ShowSimpleUnityAd();
            }
        }
        /// <summary>
        /// Triggers on every call at or above the threshold, not once; with 10, speeds 10, 11 and
        /// 12 each try a video.
        /// </summary>
        public void CheckClassicSpeedToPlayVideoAd(int speed)
        {
            if (GameValues.AdsRemoved)
                return;
            if(speed >= classicSpeedToPlayVideoAd)
            {
                Debug.Log("<color=magenta>ShowVideoAdMob Classic</color>");
                ShowSimpleUnityAd();
            }
        }
        #endregion
    }
}
