/*
 * Runs the game-over screen, where the player can pay credits to continue a lost game or go back
 * to the main menu. On enable it fades in the background and starts a countdown that empties a
 * fill image; when the countdown ends, the continue button fades and stays non-interactable. A
 * loss handler sets a flag and a price that doubles with each lost game. Paying deducts credits,
 * applies the matching remedy on GameManager for each set flag, then hides and destroys the
 * canvas. Ad, popup, leaderboard and app-focus events pause, resume or restart the countdown
 * unless the credits store is open or the countdown has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ads;
using Blocks;
using DG.Tweening;
using GameAnalyticsSDK;
using GameControl;
using Network;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;
using Utility;
using Utility.Attributes;

namespace MenuScripts
{
    public class GameOverManager : MonoBehaviour
    {
        /// <summary>
        /// Seconds the continue timer takes to drain its fill image from 1 to 0.
        /// </summary>
        [SerializeField] private float _timerDuration = 10;
        /// <summary>
        /// Extra seconds after the hide clip finishes before the canvas is destroyed.
        /// </summary>
        [SerializeField] private float _delayEffect = 2;
        
        [FoldOutStart("Canvas Components", 5)]
        public Canvas MainCanvas;
        public GraphicRaycaster CanvasRaycaster;
        public Animator GameOverCanvasAnimator;
        [FoldOutEnd]
        public AnimationClip HideGOCClip;
        [FoldOutStart("Continue button", 5), SerializeField]
        private Image _timerImage;

        [SerializeField] private Button payToContinueBtn;
        [SerializeField, FoldOutEnd] private GameObject normalBtnsGO;

        // credit store panel
        [FoldOutStart("Credits", 5)]
        [SerializeField]
        private float _creditStoreFadeInDuration = 1;
        [SerializeField]
        private float _creditStoreFadeOutDuration = 0.1f;
        [SerializeField] private RectTransform creditsStoreRTr;
        /// <summary>
        /// Format for the price label; with a payment of 10 it yields
        /// "(&lt;size=170%&gt;10&lt;/size&gt; Credits)".
        /// </summary>
        [SerializeField] private string necessaryPaymentTextPattern = "(<size=170%>{0}</size> Credits)";
        [SerializeField] private TextMeshProUGUI necessaryPaymentText;
        [FoldOutEnd, SerializeField] private TextMeshProUGUI creditBalanceText;

        [FoldOutStart("Background setting", 5)]
        public Image BackGround;
        public float EndBgValue = 0.65f;
        [FoldOutEnd]
        public float BgDuration = 1.5f;
        [FoldOutStart("Continue button", 5)]
        public float FadeOutDuration = 2;
        [FoldOutStart("Prices settings", 5)]
        [SerializeField] private TextMeshProUGUI price60creditsText;

        [SerializeField] private TextMeshProUGUI price180creditsText;
        [FoldOutEnd]
        [SerializeField] private TextMeshProUGUI price600creditsText;
        [FoldOutEnd]
        [SerializeField] private CanvasGroup _continueButtonCG;
        [FoldOutStart("Components", 5)]
        [SerializeField, ChildOnly(false)] private TextFader[] _textFaders;
        [SerializeField, ChildOnly(false)] private TickerManager _ticker;

        /// <summary>
        /// Price in credits to continue. Write it through NecessaryPayment so the label and the
        /// value stay in step.
        /// </summary>
        private int _necessaryPayment;

        public int NecessaryPayment {
            get => _necessaryPayment;
            set
            {
                necessaryPaymentText.text = string.Format(necessaryPaymentTextPattern, value);
                _necessaryPayment = value;
            }
        }
        /// <summary>
        /// Price is 5 * 2^(LostGamesCount - 1), truncated to int: 1 lost game costs 5, 3 cost 20,
        /// and 0 gives 2.5, which truncates to 2.
        /// </summary>
        private int LostPayment => (int) (5 * Mathf.Pow(2, GMI.LostGamesCount - 1));

        private GameManager _gmi;
        /// <summary>
        /// Fetches GameManager.Instance lazily and fetches it again whenever the cached reference
        /// compares equal to null.
        /// </summary>
        private GameManager GMI {
            get
            {
                if (_gmi == null)
                {
                    _gmi = GameManager.Instance;
                }
                return _gmi;
            }
        }

        private Tweener _fadeTweener;
        private Tweener _backgroundTweener;
        private Tweener _timerTweener;
        private Vector2 _creditsStoreStartAnchoredPos;
        private Vector2 _creditsStoreEndAnchoredPos;
        private bool _creditStoreIsDisplayed;
        private bool _levelTimeRanOut;
        private bool _blockIsAboveBorder;
        private bool _blocksAreOver;
        private bool _lifeEnded;
        /// <summary>
        /// Set only when the countdown tween completes; once true, ResetTimerIfPossible and
        /// UnpauseTimerIfPossible do nothing.
        /// </summary>
        private bool _continueTimerRanOut;
        /// <summary>
        /// Starts at -1 so the first Update refreshes the balance label unless Credits is also -1.
        /// </summary>
        private int _prevCredits = -1;

        /// <summary>
        /// Full height of the store panel, captured before it is collapsed; ShowCreditsStorePanel
        /// scales back to it.
        /// </summary>
        private float _initialYScale;

        /// <summary>
        /// Collapses the store panel to zero height while keeping it active, so opening it is just
        /// a Y-scale tween. GameOverRunning stays true until DelayedDestroy clears it.
        /// </summary>
        private void Awake()
        {
            _initialYScale = creditsStoreRTr.localScale.y;

            creditsStoreRTr.gameObject.SetActive(true);
            var sc = creditsStoreRTr.localScale;
            creditsStoreRTr.localScale = new Vector3(sc.x, 0, sc.z);
            _creditStoreIsDisplayed = false;

            creditBalanceText.text = GameValues.Credits.ToString();
            FillPrices();
            GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "game", GameManager.Instance.Score);
            GameManager.Instance.GameOverRunning = true;
        }

        private void Start()
        {
            // AddTo(this) ties each subscription to this object's lifetime. Ad fail or close and
            // the no-internet popup resume the paused timer; the reward popup, cancelled auth and
            // the closed leaderboard restart it from full.
            AdsManager.VideoAdFailed.Subscribe(UnpauseTimerIfPossible).AddTo(this);
            AdsManager.VideoAdClosed.Subscribe(UnpauseTimerIfPossible).AddTo(this);
            PopUpManager.VideoRewardPopupClosed.Subscribe(ResetTimerIfPossible).AddTo(this);
            PopUpManager.NoInternetPopupClosed.Subscribe(UnpauseTimerIfPossible).AddTo(this);
            PlayGamesPlatformFunctions.AuthCancelled.Subscribe(ResetTimerIfPossible).AddTo(this);
            PlayGamesPlatformFunctions.LeaderboardClosed.Subscribe(ResetTimerIfPossible).AddTo(this);
        }

        private void OnApplicationPause(bool isPaused)
        {
            // Losing the app pauses the countdown; returning resumes it through the same guards as
            // the ad events.
            if (isPaused)
            {
                PauseTimer();
            }
            else
            {
                UnpauseTimerIfPossible(Unit.Default);
            }
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus)
            {
                UnpauseTimerIfPossible(Unit.Default);
            }
            else
            {
                PauseTimer();
            }
        }

        private void OnEnable()
        {
            // The animator stays off until a payment turns it on to play the hide transition.
            GameOverCanvasAnimator.enabled = false;
            FadeBackground(EndBgValue);
            StartTimer();
        }

        private void Update()
        {
            CheckTimer();
            // Writes the label only when the balance has changed since the last frame.
            if (_prevCredits != GameValues.Credits)
            {
                creditBalanceText.text = GameValues.Credits.ToString();
                _prevCredits = GameValues.Credits;
            }
        }

        private void ResetTimerIfPossible(Unit unit)
        {
            if (_continueTimerRanOut || _creditStoreIsDisplayed)
            {
                return;
            }
            StartTimer();
        }

        private void UnpauseTimerIfPossible(Unit unit)
        {
            // Also stays paused while the ad reward popup is open, because that popup's close
            // event restarts the timer instead.
            if (_continueTimerRanOut || _creditStoreIsDisplayed || PopUpManager.Instance.AdRewardPopupActive)
            {
                return;
            }
            _timerTweener.Play();
        }

        #region Background and Timer settings
        private void FadeBackground(float fadeToValue)
        {
            // Kill(true) jumps any running fade to its end value before the new fade starts.
            _backgroundTweener.Kill(true);
            _backgroundTweener = BackGround.DOFade(fadeToValue, BgDuration);
        }
        private void FadeOutContinueButton()
        {
            _continueButtonCG.DOFade(0, FadeOutDuration);
        }
        private void StartTimer()
        {
            // Kills the previous countdown without completing it, so only one tween drives the
            // fill and its OnComplete never fires.
            _timerTweener.Kill();
            _timerImage.fillAmount = 1f;
            // A linear ease keeps the fill proportional to the time left: halfway through a
            // 10-second timer the fill is 0.5.
            _timerTweener = _timerImage.DOFillAmount(0, _timerDuration).SetEase(Ease.Linear).OnComplete(() =>
            {
                FadeOutContinueButton();
                _continueTimerRanOut = true;
            });
        }

        private void PauseTimer()
        {
            _timerTweener.Pause();
        }

        private void StopTimer()
        {
            // Kill(false) skips OnComplete, so paying never marks the timer as run out or fades
            // the button.
            _timerTweener.Kill(false);
        }

        private void DisableTextFading()
        {
            foreach (TextFader tf in _textFaders)
            {
                tf.Stop();
            }
        }

        private void CheckTimer()
        {
            // Checked every frame; once the countdown has finished, the pay button cannot be
            // re-enabled here.
            if (_continueTimerRanOut)
            {
                payToContinueBtn.interactable = false;
            }
        }
        #endregion Background and Timer settings

        private void FillPrices()
        {
            StartCoroutine(FillPrices_cor());
        }

        /// <summary>
        /// Waits for the purchaser to finish initialising, then for each product's metadata in a
        /// fixed order. A product whose metadata never arrives blocks the prices after it. Each
        /// label shows the ISO currency code and the price to two decimals, such as "USD 0.99".
        /// </summary>
        private IEnumerator FillPrices_cor()
        {
            yield return new WaitUntil(() => Purchaser.InitDone);
            Purchaser pInst = Purchaser.Instance;

            yield return new WaitUntil(() => pInst.ProductMetadataDict.ContainsKey(Purchaser.k60creditsConsumable));
            if (pInst.ProductMetadataDict.TryGetValue(Purchaser.k60creditsConsumable, out ProductMetadata metadata))
            {
                price60creditsText.text = string.Format("{0} {1:F2}", metadata.isoCurrencyCode, metadata.localizedPrice);
            }

            yield return new WaitUntil(() => pInst.ProductMetadataDict.ContainsKey(Purchaser.k180creditsConsumable));
            if (pInst.ProductMetadataDict.TryGetValue(Purchaser.k180creditsConsumable, out metadata))
            {
                price180creditsText.text = string.Format("{0} {1:F2}", metadata.isoCurrencyCode, metadata.localizedPrice);
            }

            yield return new WaitUntil(() => pInst.ProductMetadataDict.ContainsKey(Purchaser.k600creditsConsumable));
            if (pInst.ProductMetadataDict.TryGetValue(Purchaser.k600creditsConsumable, out metadata))
            {
                price600creditsText.text = string.Format("{0} {1:F2}", metadata.isoCurrencyCode, metadata.localizedPrice);
            }
        }

        public void GoToMainMenuBtn()
        {
            AudioPlayer.Instance.PlaySound_ClickBtn();
            // The ad check uses mode-specific progress and runs before the saved game for that
            // mode is deleted.
            if (GameManager.IsClassicMode)
            {
                AdsManager.Instance.CheckClassicSpeedToPlayVideoAd(GameManager.Instance.DestroyedLayersAmount);
            }
            else
            {
                AdsManager.Instance.CheckChallengeAttemptsToPlayVideoAd();
            }

            if (GameManager.IsClassicMode)
            {
                GameValues.Instance.DeleteClassicModeSavedGame();
            }
            else
            {
                GameValues.Instance.DeleteChallengeModeSavedGame();
            }

            GoToMainMenu();
        }

        /// <summary>
        /// Passing true skips saving the score; the lost-game count is reset in either case.
        /// </summary>
        public static void GoToMainMenu(bool fromMiddleOfTheGame = false)
        {
            if (!fromMiddleOfTheGame)
            {
                SaveScores(GameManager.Instance.Score);                
            }
            GameManager.Instance.ResetLostCount();
            SceneManager.LoadScene("MainMenuScene");
        }

        internal static void SaveScores(int score)
        {
            // Scores are kept only in classic mode. The stored best is submitted even when the new
            // score did not beat it.
            if (!GameManager.IsClassicMode)
                return;
            if (GameValues.BestScoreClassic < score)
            {
                GameValues.SetClassicBestScore(score);
            }
            Debug.Log("SendNewHighScore");
            PlayGamesPlatformFunctions.SendNewHighScore(GameValues.BestScoreClassic);
        }

        public void OnPayToContinueBtn()
        {
            // Checked before the timer stops, so a failed attempt leaves the countdown running.
            if (GameValues.Credits < _necessaryPayment)
            {
                TickerManager.SendTicker.Fire("<color=red>Insufficient credits</color>");
                AudioPlayer.Instance.PlaySound_UndoRefreshBtn();
                return;
            }

            StopTimer();
            DisableTextFading();
            PerformPayment();
            // Read after the deduction, so the ticker shows the price and the new balance.
            GMI.SendTextToTicker($"Credits - {NecessaryPayment} = <b><color=white>{GameValues.Credits}</color></b>");
            GMI._grayscaleCameraEffect.enabled = false;
            // The flags are independent, so several remedies can apply for one payment at a single
            // price.
            if (_levelTimeRanOut)
            {
                Add30Secs();
            }

            if (_blockIsAboveBorder)
            {
                DestroyTopFiveLayers();
                GMI.IsDestroy5LevelOnBottom = true;
                GMI.StartFadeInOutWithBGSound(GMI.levelAS, true, true);
                GMI.StartFadeInOutWithBGSound(GMI.intenseAS, false, false);
                GMI.OffShadowLayer();
            }
            if (_blocksAreOver)
            {
                Add5Blocks();
                // Background music switches back only when GMI.LessThan5MoveLeft is false.
                if (!GMI.LessThan5MoveLeft)
                {
                    GMI.StartFadeInOutWithBGSound(GMI.levelAS, true, true);
                    GMI.StartFadeInOutWithBGSound(GMI.intenseAS, false, false);
                }
            }
            if (_lifeEnded)
            {
                AddOneHp();
            }

            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "game");
            GMI.MainCanvas.gameObject.SetActive(true);
            GameOverCanvasAnimator.enabled = true;
            // Turning the animator on with "enabled" false plays the hide transition, whose length
            // DelayedDestroy waits for.
            GameOverCanvasAnimator.SetBool("enabled", false);
            HideCreditsStorePanel();
            StartCoroutine(DelayedDestroy());
        }

        private IEnumerator DelayedDestroy()
        {
            // Input is blocked, the ticker unsubscribed and GameManager's reference to this canvas
            // cleared at once. GameOverRunning is cleared only after the hide clip, and the canvas
            // is destroyed _delayEffect seconds later.
            _continueButtonCG.interactable = false;
            CanvasRaycaster.enabled = false;
            _ticker.UnSubscribe();
            GMI.GameOverCanvas = null;
            yield return new WaitForSeconds(HideGOCClip.length);
            GameManager.Instance.GameOverRunning = false;
            yield return new WaitForSeconds(_delayEffect);
            MainCanvas.gameObject.SetActive(false);
            Destroy(MainCanvas.gameObject);
        }

        public void ToggleCreditsPanel()
        {
            if (!_creditStoreIsDisplayed)
            {
                ShowCreditsStorePanel();
            }
            else
            {
                HideCreditsStorePanel();
            }

            // Refreshes the balance on every toggle, including an open that did nothing while
            // offline.
            creditBalanceText.text = GameValues.Credits.ToString();
        }

        private void ShowCreditsStorePanel()
        {
            // Offline, the panel stays closed and the timer keeps running.
            if (!NPBinding.NetworkConnectivity.IsConnected)
            {
                return;
            }

            _fadeTweener.Kill(true);
            _fadeTweener = creditsStoreRTr.DOScaleY(_initialYScale, _creditStoreFadeInDuration);
            _creditStoreIsDisplayed = true;            
            // The countdown is frozen while the store is open; closing the panel resumes it.
            PauseTimer();
        }

        private void HideCreditsStorePanel()
        {
            _fadeTweener.Kill(true);
            _fadeTweener = creditsStoreRTr.DOScaleY(0, _creditStoreFadeOutDuration);
            _creditStoreIsDisplayed = false;
            _timerTweener.Play();
        }

        #region Events for common buttons

        public void ShowDailyRewardAdBtn()
        {
            // Offline, only the no-connection popup appears; its close event resumes the timer.
            if (!NPBinding.NetworkConnectivity.IsConnected)
            {
                PopUpManager.TurnOnNoConnectionPopup();
                return;
            }

            PauseTimer();
            AdsManager.Instance.ShowRewardedUnityAdDaily();
            Debug.Log("Displaying daily ad video");
        }

        public void OnWatchRewardedAdBtn()
        {
            // Does not pause the timer itself; the ad's close or fail event calls
            // UnpauseTimerIfPossible.
            AdsManager.Instance.ShowRewardedUnityAd();
            Debug.Log("AD GAME OVER MANAGER");
        }

        public void OnBuy60creditsBtn()
        {
            Purchaser.Instance.Buy60creditsConsumable();
        }

        public void OnBuy180creditsBtn()
        {
            Purchaser.Instance.Buy180creditsConsumable();
        }

        public void OnBuy600creditsBtn()
        {
            Purchaser.Instance.Buy600creditsConsumable();
        }

        public void OnLeaderboardPress() {
            // Paused here; the LeaderboardClosed event later restarts the timer from full.
            _timerTweener.Pause();
            if (GameManager.IsClassicMode)
                PlayGamesPlatformFunctions.ShowClassicLeaderboard();
            else
                PlayGamesPlatformFunctions.ShowChallengeLeaderboard();
        }
        #endregion Events for common buttons

        #region Paying events

        /// <summary>
        /// Each loss handler sets its flag, shows the normal buttons and sets the price. Several
        /// handlers in one game-over all set the same LostPayment.
        /// </summary>
        public void Time_Out()
        {
            _levelTimeRanOut = true;
            normalBtnsGO.SetActive(true);
            NecessaryPayment = LostPayment;
        }

        public void Block_Above_Border()
        {
            _blockIsAboveBorder = true;
            normalBtnsGO.SetActive(true);
            NecessaryPayment = LostPayment;
        }

        public void Blocks_Over()
        {
            _blocksAreOver = true;
            normalBtnsGO.SetActive(true);
            NecessaryPayment = LostPayment;
        }
        public void Life_Ended()
        {
            _lifeEnded = true;
            normalBtnsGO.SetActive(true);
            NecessaryPayment = LostPayment;
        }
        private void PerformPayment()
        {
            // Repeats the caller's check, so it also refuses on its own to drive the balance below
            // the price.
            if (GameValues.Credits < NecessaryPayment)
            {
                return;
            }
            GameValues.Decrease_Credits(NecessaryPayment);
            creditBalanceText.text = GameValues.Credits.ToString();
            // Updates both this screen's balance and GameManager's in-game credits label.
            GMI._Credits.text = GameValues.Credits.ToString();
        }
        #endregion Paying events

        public void AddOneHp()
        {
            // HP is raised first, so HpImages[HP - 1] is the restored heart: going from 0 to 1
            // fades index 0 back to full alpha.
            GMI.HP++;
            GMI.HpImages[GMI.HP - 1].DOFade(1, GMI.HpDisappearTime).SetEase(GMI.hpCurva);
        }

        public void Add5Blocks()
        {
            GMI.CntOfBlocks += GameConstants.Add5Blocks;
            GMI.CountOfBlocks.text = GMI.CntOfBlocks.ToString();
        }

        public void Add30Secs()
        {
            GMI.LevelTimeLeft += GameConstants.Add30Secs;
            // The label rounds up; 30.2 seconds left shows "31". Clearing stopTime lets the level
            // clock run again.
            GMI.EndTime.text = Mathf.CeilToInt(GMI.LevelTimeLeft).ToString();
            GMI.stopTime = false;
        }

        public void DestroyTopFiveLayers()
        {
            // Parts are collected during the scan and animated afterwards, so the field cells are
            // already cleared when destruction starts.
            List<BlockPart> destroyedParts = new List<BlockPart>();
            // Scans from LevelConfig.Height - 5 to the array's own Y size: with Height 12 and a Y
            // size of 12 that is layers 7 to 11; a taller array adds more layers.
            for (int y = GMI.LevelConfig.Height - 5; y < GMI.FieldArr.GetLength(1); y++)
            {
                for (int x = 0; x < GMI.FieldArr.GetLength(0); x++)
                {
                    for (int z = 0; z < GMI.FieldArr.GetLength(2); z++)
                    {
                        if (GMI.FieldArr[x, y, z] != null && GMI.FieldArr[x, y, z].GetCell() != null)
                        {
                            BlockPart part = GMI.FieldArr[x, y, z].GetCell();
                            // Each removed part lowers its block's child count and frees its cell
                            // before the block is marked for sorting again.
                            part.Block.countOfChild--;
                            part.ResetBlockPartFromFieldArr(part.Block.FieldIndex);
                            part.Block.CanSort = true;
                            destroyedParts.Add(part);
                        }
                    }
                }
            }
            destroyedParts.ForEach((part) => part.DestroyAnim(false));
        }
    }
}
