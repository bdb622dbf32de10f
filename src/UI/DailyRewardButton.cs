/*
 * Once a second while the object is active, checks whether enough hours have passed since the last
 * daily reward and restyles the button to match. When a reward is available, it restores the
 * initial colors, the normal font material, the daily label and an interactable button. Otherwise
 * it applies the redeemed color, the font's default material, the redeemed label and a disabled
 * button. The polling coroutine starts again on each enable.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utility;

namespace UI
{
	[RequireComponent(typeof(Button))]
	public class DailyRewardButton : MonoBehaviour
	{
		[Header("Material presets")]
		[SerializeField] private Material NormalFontMaterial;
		[SerializeField, HideInInspector] private Color _initialDailyTextColor;
		[SerializeField, HideInInspector] private Color _initialRedeemTextColor;
		[SerializeField, HideInInspector] private Color _initialVideoIconColor;
		[SerializeField, HideInInspector] private UnityEngine.UI.Button _dailyButton;

		[Header("Daily reward")]
		[SerializeField] private double _rewardAfterHours = 24;
		[SerializeField] private string _dailyRewardString = "(Daily reward)";
		[SerializeField] private string _redeemedRewardString = "(Redeemed)";
		[SerializeField] private Color _redeemedTextColor = Color.gray;

		[Header("Required")]
		[SerializeField] private TMP_Text _dailyText;
		[SerializeField] private TMP_Text _dailyRewardText;
		[SerializeField] private Image _videoIcon;


		private void OnEnable()
		{
			StartCoroutine(UpdateRealtimeCoroutine());
		}

		private IEnumerator UpdateRealtimeCoroutine()
		{
			while (this.IsActive())
			{
				UpdateDailyReward();
				yield return Wait.ForRealtime(1f);
			}
		}

		private void UpdateDailyReward()
		{
			var now = DateTime.Now;
			var last = GameControl.GameValues.LastDailyRewardDate;

			// Hours since the last reward, measured with local DateTime.Now. For example, a reward
			// taken 23.5 hours ago stays shown as redeemed with the default 24-hour threshold.
			var diffHours = (now - last).TotalHours;

			if (diffHours >= _rewardAfterHours)
			{
				//daily reward available!
				_dailyText.color = _initialDailyTextColor;
				_dailyText.fontMaterial = NormalFontMaterial;

				_dailyRewardText.fontMaterial = NormalFontMaterial;
				_dailyRewardText.text = _dailyRewardString;
				_dailyRewardText.color = _initialRedeemTextColor;

				_dailyButton.interactable = true;
				_videoIcon.color = _initialVideoIconColor;
			}
			else
			{
				_dailyText.color = _redeemedTextColor;
				_dailyText.fontMaterial = _dailyText.font.material;

				_dailyRewardText.fontMaterial = _dailyText.font.material;
				_dailyRewardText.color = _redeemedTextColor;
				_dailyRewardText.text = _redeemedRewardString;

				_videoIcon.color = _redeemedTextColor;
				_dailyButton.interactable = false;
			}
		}
	}
}
