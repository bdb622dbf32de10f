using DG.Tweening;
using GameControl;
using Network;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MenuScripts
{
    /// <summary>
    /// Next-level screen on the canvas GameManager instantiates when a challenge level is won. It
    /// must sit on an active object of that canvas (GameManager finds it with
    /// GetComponentInChildren); the screen itself is a child panel, hidden until FadeIn.
    /// </summary>
    public class NextLevelController : MonoBehaviour
    {
        #region DATA FIELDS

        [Header("Screen")]
        [SerializeField] private CanvasGroup screenCG;
        [SerializeField] private float fadeInDuration = 0.5f;

        [Header("Scenes")]
        [SerializeField] private string levelSceneName = "Level_1_Scene";

        #endregion

        #region METHODS

        private void Awake()
        {
            screenCG.gameObject.SetActive(false);
        }

        /// <summary>
        /// Records the finished level, then fades the screen in.
        /// </summary>
        public void FadeIn()
        {
            RecordLevelCompleted();

            screenCG.gameObject.SetActive(true);
            screenCG.alpha = 0;
            screenCG.DOFade(1, fadeInDuration).SetUpdate(true);
        }

        private void RecordLevelCompleted()
        {
            // GameValues reads the chapters of the menu kept from the menu scene; that menu is
            // destroyed by now, so only a missing one (scene started without the menu) is skipped.
            if (ReferenceEquals(MenuController.Instance, null))
            {
                Debug.LogWarning("NextLevelController: no main menu loaded, level not recorded");
            }
            else
            {
                GameValues.LevelCompleted();
            }

            // A save of the level just won would continue a finished level.
            if (GameProgress.SaveDataChallengeMode.ConfigCnt == GameManager.configCnt)
            {
                GameValues.Instance.DeleteChallengeModeSavedGame();
            }

            PlayGamesPlatformFunctions.SendNewHighestLevelCompleted(GameValues.ChallengeLevelsCompleted);
        }

        /// <summary>
        /// Past the last level GameManager finds no config and returns to the main menu.
        /// </summary>
        public void OnNextLevelBtn()
        {
            AudioPlayer.Instance.PlaySound_ClickBtn();
            GameManager.IsClassicMode = false;
            GameManager.IsGameLoad = false;
            GameManager.configCnt++;
            SceneManager.LoadScene(levelSceneName);
        }

        public void OnMainMenuBtn()
        {
            AudioPlayer.Instance.PlaySound_ClickBtn();
            GameOverManager.GoToMainMenu();
        }

        #endregion
    }
}
