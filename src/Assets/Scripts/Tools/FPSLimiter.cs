using UnityEngine;

namespace Assets.Scripts.Tools
{
    public class FPSLimiter : MonoBehaviour
    {
        [SerializeField] private int _vSyncCount = 1;
        [SerializeField] private int _targetFrameRate = 60;

        /// <summary>
        /// vSyncCount is set only on Android and targetFrameRate on Android and iOS; mobile players
        /// ignore vSyncCount, so targetFrameRate is what sets the frame rate there.
        /// </summary>
        void Start()
        {

            if (Application.platform == RuntimePlatform.Android)
            {
                QualitySettings.vSyncCount = _vSyncCount;
                Application.targetFrameRate = _targetFrameRate;
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Application.targetFrameRate = _targetFrameRate;
            }

        }
    }
}
