/*
 * Wraps the NPBinding game services in a singleton that survives scene loads. After a short delay,
 * the first instance registers itself, starts connectivity tracking and signs the player in once
 * per session. Static helpers then report scores to the two inspector-set leaderboard IDs and open
 * the achievements or leaderboard screens, signing in first when needed. Results reach the rest of
 * the game through the static signals rather than return values, so callers subscribe to them.
 */
using UnityEngine;
using UniRx;
using System;
using System.Collections;
using Ads;
using GameControl;
using SignalsFramework;
using UI;
using Utility;
using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;

namespace Network
{
    public class PlayGamesPlatformFunctions : MonoBehaviour
    {
        /// <summary>
        /// Static signals fired from the native callbacks: LeaderboardClosed when any achievements
        /// or leaderboard screen closes, AuthDone after a successful sign-in and AuthCancelled
        /// after a failed one.
        /// </summary>
        public static readonly Signal LeaderboardClosed = new Signal();
        public static readonly Signal AuthCancelled = new Signal();
        public static readonly Signal AuthDone = new Signal();

        [Header("Leaderboards")]
        #region LEADERBOARDS

        public string ClassicModeLeaderboardId;
        public string ChallengeModeLeaderboardId;
        /// <summary>
        /// Assigned only in AwakeCoroutine after the half-second wait; the static helpers and the
        /// sign-in callback read it, so they need it assigned first.
        /// </summary>
        internal static PlayGamesPlatformFunctions Instance;
		/// <summary>
		/// Becomes true once a sign-in attempt has returned, whether it succeeded or not.
		/// </summary>
		internal bool InitDone;
        #endregion

        private void Awake()
        {
            StartCoroutine(AwakeCoroutine());
        }

        private IEnumerator AwakeCoroutine()
        {
            // Each copy waits before the duplicate check, so whichever copy resumes first becomes
            // Instance and any later copy destroys its GameObject.
            yield return Wait.HalfSecond;

            if (Instance != null)
            {
                Destroy(gameObject);
                yield break;
            }

            DontDestroyOnLoad(gameObject);

            Instance = this;

            NPBinding.NetworkConnectivity.Initialise();

            // The flag lives on AdsManager, so the automatic sign-in happens only while it is
            // still false; later sign-ins come from Auth or the Show methods.
            if (AdsManager.Instance.AuthInThisSession == false)
            {
                AuthPlayer();
                AdsManager.Instance.AuthInThisSession = true;
            }
        }

        /// <summary>
        /// Manual sign-in: unlike the automatic one, it checks connectivity first and shows the
        /// no-connection popup instead of trying when offline.
        /// </summary>
        public void Auth()
        {
            if (!NPBinding.NetworkConnectivity.IsConnected)
            {
                PopUpManager.TurnOnNoConnectionPopup();
                return;
            }

            AuthPlayer();
        }

        private void AuthPlayer(Action onSuccenLoginAction = null)
        {
            NPBinding.GameServices.LocalUser.Authenticate(
                (success, error) =>
                {
					// On success the optional callback runs first, before the user check, the
					// PlayerSignedIn flag and the sync start, and AuthDone fires last.
					if (success) 
					{
						if (onSuccenLoginAction != null)
						{
							onSuccenLoginAction();
						}

						SaveProtector.CheckUser();

						GameValues.PlayerSignedIn = true;

						Instance.InitDone = true;

						GameValues.Instance.CallSyncCoroutine ();

						AuthDone.Fire ();
					}
					else 
					{
						Instance.InitDone = true;

						AuthCancelled.Fire();
					}
            	}
			);
        }

        internal static void SignOut()
        {
            if (!NPBinding.GameServices.LocalUser.IsAuthenticated)
            {
                return;
            }

            NPBinding.GameServices.LocalUser.SignOut(
                (success, error) =>
                {
                    if (success)
                    {
                        Debug.Log("Local user is signed out successfully!");
                    }
                    else
                    {
                        Debug.Log("Request to signout local user failed.");
                        Debug.Log(string.Format("Error= {0}.", error.GetPrintableString()));
                    }
                }
            );
        }

        internal static void SendNewHighScore(int scoreToReport)
        {
            // Scores are dropped, not queued, when nobody is signed in, and the report result is
            // ignored.
            if (!NPBinding.GameServices.LocalUser.IsAuthenticated)
            {
                return;
            }

            NPBinding.GameServices.ReportScoreWithID(Instance.ClassicModeLeaderboardId, scoreToReport, (success, error) => { });
        }

        internal static void SendNewHighestLevelCompleted(int highestLevelCompleted)
        {
            if (!NPBinding.GameServices.LocalUser.IsAuthenticated)
            {
                return;
            }

            NPBinding.GameServices.ReportScoreWithID(Instance.ChallengeModeLeaderboardId, highestLevelCompleted, (success, error) => { });
        }

        internal static void ShowAchievementsUi()
        {
            if (!NPBinding.GameServices.LocalUser.IsAuthenticated)
            {
                // Signs in with this same method as the callback, so after a successful sign-in it
                // runs again and opens the screen; on failure only AuthCancelled fires and nothing
                // opens.
                Instance.AuthPlayer(ShowAchievementsUi);
            }
            else
            {
                NPBinding.GameServices.ShowAchievementsUI(
                error =>
                {
                    // Fires on close whether or not an error came back; the error is only logged.
                    LeaderboardClosed.Fire();
                    if (!string.IsNullOrEmpty(error))
                    {
                        Debug.LogError("Closed achievements UI." + '\n' + "Error: " + error);
                    }
                });
            }
        }

        public static void ShowClassicLeaderboard()
        {
            if (!NPBinding.GameServices.LocalUser.IsAuthenticated)
            {
                Instance.AuthPlayer(ShowClassicLeaderboard);
            }
            else
            {
                NPBinding.GameServices.ShowLeaderboardUIWithID(Instance.ClassicModeLeaderboardId, eLeaderboardTimeScope.ALL_TIME,
                error =>
                {
                    LeaderboardClosed.Fire();
                    if (!string.IsNullOrEmpty(error))
                    {
                        Debug.LogError("Closed leaderboard UI." + '\n' + "Error: " + error);
                    }
                });
            }
        }

        public static void ShowChallengeLeaderboard()
        {
            if (!NPBinding.GameServices.LocalUser.IsAuthenticated)
            {
                Instance.AuthPlayer(ShowChallengeLeaderboard);
            }
            else
            {
                NPBinding.GameServices.ShowLeaderboardUIWithID(Instance.ChallengeModeLeaderboardId, eLeaderboardTimeScope.ALL_TIME,
                error =>
                {
                    LeaderboardClosed.Fire();
                    if (!string.IsNullOrEmpty(error))
                    {
                        Debug.LogError("Closed leaderboard UI." + '\n' + "Error: " + error);
                    }
                });
            }
        }
    }
}
