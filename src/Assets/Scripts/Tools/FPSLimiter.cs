using UnityEngine;

namespace Assets.Scripts.Tools
{
    public class FPSLimiter : MonoBehaviour
    {
        [SerializeField] private int _vSyncCount = 1;
        [SerializeField] private int _targetFrameRate = 60;

        /// <summary>
        /// vSyncCount is set only on Android and targetFrameRate only on iOS, where each one sets
        /// the frame rate.
        /// </summary>
        void Start()
        {

            if (Application.platform == RuntimePlatform.Android)
            {
                QualitySettings.vSyncCount = _vSyncCount;
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Application.targetFrameRate = _targetFrameRate;
            }

        }
    }
}
