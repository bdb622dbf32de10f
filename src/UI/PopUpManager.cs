/*
 * Acts as a scene-surviving singleton that shows and hides popups for lost connection, failed
 * purchases, video-ad rewards, rating and challenge-mode unlocks. Static helpers reach the
 * serialized popups through Instance. The two close methods hide their popup and then fire a
 * static signal for listeners. On Start it may ask once for an app review, but only in the scene
 * with build index 0 and only after a progress threshold is met.
 */
using GameControl;
using MenuScripts;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utility;

namespace UI {
    public class PopUpManager : MonoBehaviour {
        /// <summary>
        /// These fire after the matching popup is hidden, so listeners run only once the player has
        /// dismissed it.
        /// </summary>
        public static readonly SignalsFramework.Signal VideoRewardPopupClosed = new SignalsFramework.Signal();
        public static readonly SignalsFramework.Signal NoInternetPopupClosed = new SignalsFramework.Signal();

        #region serialized fields

        [SerializeField] private GameObject _noConnectionPupUp;
        [SerializeField] private GameObject _purchaseFailedPopUp;
        [SerializeField] private GameObject _rateTheGamePopUp;
        [SerializeField] private GameObject _challengeModeUnlock;
        [SerializeField] private GameObject _dontDestroyGameObject;

#pragma warning disable 0649
        [Header("Video Ad Popup")] [SerializeField]
        private TMPro.TMP_Text _adPopupText;

        [SerializeField] private GameObject _watchAdRewardPopUp;
        [SerializeField] private string _videoAdFormatPattern = "You earned <color=\"yellow\">{0}</color> Credits!";
#pragma warning restore 0649

        #endregion

        #region properties

        protected bool AllowRating {
            get {
                var menuController = MenuController.Instance;
                // Rating is allowed when either threshold on MenuController is reached: enough
                // challenge levels completed or a high enough classic best score.
                return GameValues.ChallengeLevelsCompleted >= menuController.LevelNeedToRate
                       || GameValues.BestScoreClassic >= menuController.ScoreNeededToRate;
            }
        }

        protected bool IsCurrentSceneMain {
            get {
                return SceneManager.GetActiveScene().buildIndex == 0;
            }
        }

        public bool AdRewardPopupActive {
            get {
                return _watchAdRewardPopUp.activeInHierarchy;
            }
        }

        #endregion

        internal static PopUpManager Instance;

        #region unity methods

        private void Awake() {
            // A newer instance replaces the old one. Destroy here removes only the old component,
            // not the game object it sits on.
            if (Instance != null) {
                Destroy(Instance);
            }

            Instance = this;

            // Keeps the assigned object alive across scene loads, instead of this component's own
            // game object.
            DontDestroyOnLoad(_dontDestroyGameObject);
        }

        private System.Collections.IEnumerator Start() {
            if (GameValues.RateTheGameViewed) {
                yield break;
            }

            if (!IsCurrentSceneMain) {
                yield break;
            }

            if (!AllowRating) {
                yield break;
            }

            // Marked as viewed before the request, so later runs of Start stop at the first check.
            GameValues.SetRateTheGameViewed();
            yield return Wait.EOFFrame;
            NPBinding.Utility.RateMyApp.AskForReviewNow();
        }

        #endregion

        public void CloseVideoRewardPopup() {
            _watchAdRewardPopUp.SetActive(false);
            VideoRewardPopupClosed.Fire();
        }

        internal static void TurnOnNoConnectionPopup() {
            // These static helpers rely on Awake having set Instance.
            Instance._noConnectionPupUp.SetActive(true);
        }

        public void CloseNoInternetPopup() {
            _noConnectionPupUp.SetActive(false);
            NoInternetPopupClosed.Fire();
        }

        internal static void TurnOnPurchaseFailedPopUp() {
            Instance._purchaseFailedPopUp.SetActive(true);
        }

        internal static void TurnOnWatchAdRewardPopUp(int rewardedCredits) {
            // With the default pattern and 50 credits, the popup text reads: You earned
            // <color="yellow">50</color> Credits!
            Instance._adPopupText.text = string.Format(Instance._videoAdFormatPattern, rewardedCredits.ToString());
            Instance._watchAdRewardPopUp.SetActive(true);
        }

        private static void TurnOnRateTheGamePopUp() {
            Instance._rateTheGamePopUp.SetActive(true);
            GameValues.SetRateTheGameViewed();
        }

        internal static void TurnChallengeModeUnlockPopUp() {
            Instance._challengeModeUnlock.SetActive(true);
            // Showing this popup also records the unlock in GameValues.
            GameValues.SetChallengeModeUnlocked();
        }
    }
}
