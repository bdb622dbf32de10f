using System.Collections.Generic;
using GameControl;
using Network;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MenuScripts
{
    /// <summary>
    /// Main menu controller (MainMenuScene). It starts the classic game and the challenge levels,
    /// toggles the menu panels and shows the credit balance. Instance is kept after the menu scene
    /// unloads, because GameValues still reads Chapters from the level scene (LevelCompleted).
    /// </summary>
    public class MenuController : MonoBehaviour
    {
        #region DATA FIELDS

        public static MenuController Instance;

        [Header("Chapters (in chapter order)")]
        public List<ChapterValue> Chapters = new List<ChapterValue>();
        /// <summary>
        /// Buttons of the visible chapters; ChapterValue adds its own.
        /// </summary>
        public List<RectTransform> bttn = new List<RectTransform>();

        [Header("Rate the game thresholds")]
        public int LevelNeedToRate = 5;
        public int ScoreNeededToRate = 1000;

        [Header("Scenes")]
        [SerializeField] private string levelSceneName = "Level_1_Scene";

        [Header("Panels")]
        [SerializeField] private GameObject getCreditsPanel;
        [SerializeField] private GameObject settingsPanel;
        [SerializeField] private GameObject finalTextSlide;

        [Header("Buttons")]
        [SerializeField] private GameObject removeAdsButton;
        [SerializeField] private GameObject continueChallengeButton;
        [SerializeField] private GameObject muteOnIcon;

        [Header("Credits")]
        [SerializeField] private TextMeshProUGUI creditBalanceText;

        /// <summary>
        /// Starts at -1 so the first Update always writes the balance.
        /// </summary>
        private int _prevCredits = -1;
        private AudioSource _menuMusic;

        #endregion

        #region UNITY METHODS

        private void Awake()
        {
            // The menu of the scene just loaded replaces the one kept from the previous visit.
            Instance = this;
        }

        private void Start()
        {
            // A level left from its pause menu keeps timeScale 0; the menu runs in normal time.
            Time.timeScale = 1;
            AudioPlayer.Instance.SetAudioListenerMute(GameValues.Mute);
            RefreshMuteIcon();
            _menuMusic = AudioPlayer.Instance.PlayBGSound_MainMenu();

            OffButtonRemoveAdsIfAdsRemoved();
            continueChallengeButton.SetActive(GameValues.Instance.HasSavedGameChallengeMode);
        }

        private void Update()
        {
            if (_prevCredits == GameValues.Credits)
            {
                return;
            }

            creditBalanceText.text = GameValues.Credits.ToString();
            _prevCredits = GameValues.Credits;
        }

        private void OnDestroy()
        {
            if (AudioPlayer.Instance != null)
            {
                AudioPlayer.Instance.DestroyBGSound(_menuMusic);
            }
        }

        #endregion

        #region STATIC

        /// <summary>
        /// Wipes the saved preferences and both saved games (sign-out and account change).
        /// </summary>
        public static void ClearPlayerPrefs()
        {
            PlayerPrefs.DeleteAll();

            if (GameValues.Instance != null)
            {
                GameValues.Instance.DeleteClassicModeSavedGame();
                GameValues.Instance.DeleteChallengeModeSavedGame();
            }

            Debug.Log("Player prefs and saved games cleared");
        }

        #endregion

        #region GAME START BUTTONS

        /// <summary>
        /// Continues the saved classic game if there is one, otherwise starts a new one.
        /// </summary>
        public void OnClassicModeBtn()
        {
            // configCnt only picks challenge configs; classic mode uses its own config.
            StartLevel(true, GameValues.Instance.HasSavedGameClassicMode, 0);
        }

        /// <summary>
        /// Starts challenge level levelNumber (1-based, the number of its "Level Config N"); a
        /// locked level does nothing.
        /// </summary>
        public void OnLevelBtn(int levelNumber)
        {
            if (!IsLevelOpen(levelNumber))
            {
                Debug.Log("Level " + levelNumber + " is locked");
                return;
            }

            StartLevel(false, false, levelNumber);
        }

        public void OnContinueChallengeBtn()
        {
            if (!GameValues.Instance.HasSavedGameChallengeMode)
            {
                return;
            }

            StartLevel(false, true, GameProgress.SaveDataChallengeMode.ConfigCnt);
        }

        private void StartLevel(bool classicMode, bool loadGame, int configCnt)
        {
            AudioPlayer.Instance.PlaySound_ClickBtn();
            GameManager.IsClassicMode = classicMode;
            GameManager.IsGameLoad = loadGame;
            GameManager.configCnt = configCnt;
            SceneManager.LoadScene(levelSceneName);
        }

        /// <summary>
        /// LevelValue.levelNum counts from 0 across all chapters, so level N is levelNum N - 1.
        /// </summary>
        private bool IsLevelOpen(int levelNumber)
        {
            foreach (ChapterValue chapter in Chapters)
            {
                LevelValue level = chapter.LevelsLst.Find(lvl => lvl.levelNum == levelNumber - 1);
                if (level != null)
                {
                    return chapter.isOpenChapter && !chapter.InDevelopment && level.isLevelOpen;
                }
            }

            return false;
        }

        #endregion

        #region PANELS AND OPTIONS

        public void OnGetCreditsBtn()
        {
            getCreditsPanel.SetActive(!getCreditsPanel.activeSelf);
        }

        public void OnSettingsBtn(bool on)
        {
            settingsPanel.SetActive(on);
        }

        public void OnOffFinalTextSlide(bool on)
        {
            finalTextSlide.SetActive(on);
        }

        public void OffButtonRemoveAdsIfAdsRemoved()
        {
            if (GameValues.AdsRemoved)
            {
                removeAdsButton.SetActive(false);
            }
        }

        public void OnMuteBtn()
        {
            AudioPlayer.Instance.SwitchAudioListenerMute();
            RefreshMuteIcon();
        }

        private void RefreshMuteIcon()
        {
            muteOnIcon.SetActive(GameValues.Mute);
        }

        #endregion

        #region GAME SERVICES BUTTONS

        public void OnClassicLeaderboardBtn()
        {
            PlayGamesPlatformFunctions.ShowClassicLeaderboard();
        }

        public void OnChallengeLeaderboardBtn()
        {
            PlayGamesPlatformFunctions.ShowChallengeLeaderboard();
        }

        /// <summary>
        /// SaveProtector notices the sign-out and wipes the progress.
        /// </summary>
        public void OnSignOutBtn()
        {
            PlayGamesPlatformFunctions.SignOut();
        }

        #endregion
    }
}
