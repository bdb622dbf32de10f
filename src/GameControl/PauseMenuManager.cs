/*
 * Drives the pause screen's credit shop. It keeps a balance label in step with GameValues.Credits
 * and fills three price labels from the store's product metadata once the store is ready. It opens
 * or closes the shop panel by tweening its scale. Update polls the balance each frame and rewrites
 * the label only on change, while the price coroutine started from Awake waits on Purchaser before
 * touching any label. Button handlers pass purchases to Purchaser and rewarded ads to AdsManager,
 * and destroying the component sets GameManager's GameOverRunning flag back to false.
 */
using Ads;
using DG.Tweening;
using MenuScripts;
using System.Collections;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Serialization;
using Utility;
using Debug = UnityEngine.Debug;

namespace GameControl
{
    public class PauseMenuManager : MonoBehaviour
    {
        [SerializeField]
        TextMeshProUGUI creditBalanceText;

        [SerializeField]
        RectTransform creditsStoreRTr;
        [SerializeField]
        float scaleTime;
        /// <summary>
        /// Tracks whether the panel is open; it starts false, so the first button press opens it.
        /// </summary>
        bool creditsStoreIsDisplayed;
        [Header("Prices settings")]
        [SerializeField]
        TextMeshProUGUI price60creditsText;
        [SerializeField]
        TextMeshProUGUI price180creditsText;
        [SerializeField]
        TextMeshProUGUI price600creditsText;
        /// <summary>
        /// Last balance written to the label; -1 differs from any non-negative balance, so the
        /// first Update rewrites the text.
        /// </summary>
        int _prevCredits = -1;
        void Awake()
        {
            creditBalanceText.text = GameValues.Credits.ToString();
            FillPrices();
        }
        void OnDestroy()
        {
            GameManager.Instance.GameOverRunning = false;
        }

        void Update()
        {
            if (_prevCredits == GameValues.Credits)
            {
                return;
            }

            creditBalanceText.text = GameValues.Credits.ToString();
            _prevCredits = GameValues.Credits;
        }
        void FillPrices()
        {
            StartCoroutine(FillPrices_cor());
        }
        IEnumerator FillPrices_cor()
        {
            yield return new WaitUntil(() => Purchaser.InitDone);
            Purchaser pInst = Purchaser.Instance;
            // Products are awaited in a fixed order, 60, then 180, then 600, so if one key never
            // appears the later labels stay unfilled. F2 prints the localized price with two
            // decimals, so a price of 0.99 with code USD reads "USD 0.99".
            yield return new WaitUntil(() => pInst.ProductMetadataDict.ContainsKey(Purchaser.k60creditsConsumable));
            ProductMetadata metadata;
            if (pInst.ProductMetadataDict.TryGetValue(Purchaser.k60creditsConsumable, out metadata))
            {
                price60creditsText.text = $"{metadata.isoCurrencyCode} {metadata.localizedPrice:F2}";
            }
            yield return new WaitUntil(() => pInst.ProductMetadataDict.ContainsKey(Purchaser.k180creditsConsumable));
            if (pInst.ProductMetadataDict.TryGetValue(Purchaser.k180creditsConsumable, out metadata))
            {
                price180creditsText.text = $"{metadata.isoCurrencyCode} {metadata.localizedPrice:F2}";
            }
            yield return new WaitUntil(() => pInst.ProductMetadataDict.ContainsKey(Purchaser.k600creditsConsumable));
            if (pInst.ProductMetadataDict.TryGetValue(Purchaser.k600creditsConsumable, out metadata))
            {
                price600creditsText.text = $"{metadata.isoCurrencyCode} {metadata.localizedPrice:F2}";
            }
        }
        public void OnBuyCreditsBtn()
        {
            // Scale (1,0,1) flattens the panel on Y to hide it and (1,1,1) restores it.
            // SetSpeedBased makes scaleTime a speed rather than a duration, and SetUpdate(true)
            // runs the tween on unscaled time, so it still plays with timeScale at zero.
            var vecUp = new Vector3(1f, 0f, 1f);
            var vecDown = new Vector3(1f, 1f, 1f);

            if (creditsStoreIsDisplayed)
            {
                creditsStoreRTr.transform.DOScale(vecUp, scaleTime).SetSpeedBased().SetUpdate(true);
                creditsStoreIsDisplayed = false;
            }
            else
            {
                // Connectivity is checked only when opening; closing always goes ahead.
                if (!NPBinding.NetworkConnectivity.IsConnected)
                {
                    PopUpManager.TurnOnNoConnectionPopup();
                    return;
                }

                creditsStoreRTr.transform.DOScale(vecDown, scaleTime).SetSpeedBased().SetUpdate(true);
                creditsStoreIsDisplayed = true;
            }
            creditBalanceText.text = GameValues.Credits.ToString();
        }
        public void OnWatchRewardedAdBtn()
        {
            AdsManager.Instance.ShowRewardedUnityAd();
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
    }
}
