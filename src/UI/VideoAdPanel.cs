/*
 * Shows this panel only while a rewarded video ad is ready, polling on an unscaled-time interval.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UniRx;
using System.Collections;
namespace UI
{
    public class VideoAdPanel : MonoBehaviour
    {
        [Tooltip("In Seconds")]
        public float ReCheckDelay = 1;

        void Awake()
        {
            // Started on the dispatcher, not on this object, because deactivating the panel would
            // stop its own coroutines and it could never reappear.
            MainThreadDispatcher.StartCoroutine(CheckCoroutine());
        }

        private IEnumerator CheckCoroutine()
        {
            // Unity's null check turns true once this component is destroyed, which ends the loop.
            while (this != null)
            {
                gameObject.SetActive(Advertisement.IsReady("rewardedVideo"));
                yield return Utility.Wait.ForRealtime(ReCheckDelay);
            }
        }
    }
}
