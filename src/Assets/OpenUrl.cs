/*
 * Opens a URI chosen from inspector fields by the running platform, or shows the no-connection
 * popup instead when there is no network connection.
 */
using UnityEngine;
using UI;

namespace Assets
{
    public class OpenUrl : MonoBehaviour
    {
        [SerializeField] private string _gameCenterUri;
        [SerializeField] private string _playMarketUri;

        public void OpenUrlWithDependencyByPlatform()
        {
            if (!NPBinding.NetworkConnectivity.IsConnected)
            {
                PopUpManager.TurnOnNoConnectionPopup ();
                return;
            }

            string uri = "https://unity3d.com/";

            // Any device whose model name contains "iPad" also gets _gameCenterUri; platforms
            // other than iPhone and Android keep the default URI.
            if (Application.platform == RuntimePlatform.IPhonePlayer || SystemInfo.deviceModel.Contains ("iPad")) 
            {
                uri = _gameCenterUri;
            } 
            else if (Application.platform == RuntimePlatform.Android) 
            {
                uri = _playMarketUri;
            }

            Application.OpenURL (uri);
        }
    }
}
