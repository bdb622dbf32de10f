/*
 * Watches the platform game-services sign-in state and clears stored player preferences when the
 * stored sign-in no longer matches it.
 */
using MenuScripts;
using Network;
using System.Collections;
using UnityEngine;

namespace GameControl
{
    public class SaveProtector : MonoBehaviour
    {
        void Start()
        {
            StartCoroutine(CheckCoroutine());
        }

        internal static void CheckUser()
        {
            // Clears only when a different identifier was stored before; the current identifier is
            // written after the clear call, so a first run just records it.
            if (PlayerPrefs.HasKey("player_signed_name") &&
                PlayerPrefs.GetString("player_signed_name") != NPBinding.GameServices.LocalUser.Identifier)
            {
                MenuController.ClearPlayerPrefs();
            }
            PlayerPrefs.SetString("player_signed_name", NPBinding.GameServices.LocalUser.Identifier);
        }
        IEnumerator CheckCoroutine()
        {
            yield return new WaitForSeconds(2.5f);

            if (!GameValues.PlayerSignedIn && NPBinding.GameServices.LocalUser.IsAuthenticated)
            {
                GameValues.PlayerSignedIn = true;
                StartCoroutine(GameValues.Instance.SyncCoroutine());
            }

            if (GameValues.PlayerSignedIn && !NPBinding.GameServices.LocalUser.IsAuthenticated && PlayGamesPlatformFunctions.Instance.InitDone)
            {
                Debug.Log("Clear");
                MenuController.ClearPlayerPrefs();
            }
            // Starts a fresh copy of itself, so the check repeats every 2.5 seconds for as long as
            // this component runs coroutines.
            StartCoroutine(CheckCoroutine());
        }
    }
}
