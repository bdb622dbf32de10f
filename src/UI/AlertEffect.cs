/*
 * Drives two independent alert effects on a UI element: a fade of its CanvasGroup from full alpha
 * to zero, and a looping scale pulse between a minimum and maximum scale. The pulse is a chain of
 * DOTween scale tweens, where each completion starts the next leg while isActivated is true.
 * StopScalingEffect only clears that flag, so the running leg finishes and its completion heads
 * back toward the scale captured in Start. Both tweens use independent update, so they keep
 * running when the time scale is zero.
 */
using DG.Tweening;
using UnityEngine;

namespace UI
{
	[RequireComponent(typeof(CanvasGroup))]
	public class AlertEffect : MonoBehaviour
	{
		[SerializeField] private float minScale = 0.5f;
		[SerializeField] private float maxScale = 1.5f;
		[SerializeField] private float duration = .3f;
		[SerializeField] private bool useSoundEffect = true;
		[SerializeField] private float _fadingDuration = 1f;

		private Vector3 originalScale;

		private bool isActivated;
		private Tweener _scalingEffect;

		[Header("Fading effect")]
		[SerializeField]private CanvasGroup _currentGroup;
		private Tweener _fadingEffect;

		private void OnEnable()
		{
			ResetGroup();
		}

		private void ResetGroup()
		{
			_currentGroup.alpha = 1;
		}

		private void Start()
		{
			originalScale = transform.localScale;
		}

		public void StartFadingEffect()
		{
			// Killing with complete set to true jumps the previous fade to its end before alpha is
			// reset to 1, so a restart always begins from a fully visible group.
			_fadingEffect.Kill(true);
			ResetGroup();
			_fadingEffect = _currentGroup.DOFade(0f, _fadingDuration).SetUpdate(isIndependentUpdate: true);
		}

		public void StopFadingEffect()
		{
			_fadingEffect.Kill(true);
			ResetGroup();
		}

		public void StartScalingEffect()
		{
			isActivated = true;

			var minTargetScale = new Vector3(minScale, minScale, transform.localScale.z);
			var maxTargetScale = new Vector3(maxScale, maxScale, transform.localScale.z);
			// The first leg to max is shortened by how far along the current scale already is. For
			// example, min 0.5, max 1.5 and a current scale of 1 give a coefficient of 0.5, so the
			// leg takes 0.15 s with the default 0.3 s duration.
			var minMaxCoef = Mathf.InverseLerp(minScale, maxScale, transform.localScale.x);
			var durationToMax = duration - minMaxCoef * duration;
			// A leg still running from an earlier start is dropped, so only one loop scales.
			_scalingEffect.Kill();
			Scaling(maxTargetScale, durationToMax,
					() => ToMinToMaxScaling(minTargetScale, maxTargetScale)
				);
		}

		public void StopScalingEffect()
		{
			isActivated = false;
		}

		private void ToMinToMaxScaling(Vector3 minTargetScale, Vector3 maxTargetScale)
		{
			// One cycle scales to min, plays the alarm sound if enabled, scales back to max, then
			// repeats itself through the completion callbacks.
			Scaling(minTargetScale, duration,
					() =>
					{
						//PlaySoundEffect
						if (useSoundEffect)
						{
							AudioPlayer.Instance.PlaySound_Alarm();
						}

						Scaling(maxTargetScale, duration,
								() => ToMinToMaxScaling(minTargetScale, maxTargetScale)
							);
					});
		}

		private void ToOriginalScaling()
		{
			var lastScaleCoef = Mathf.InverseLerp(minScale, maxScale, transform.localScale.x);
			var originalScaleCoef = Mathf.InverseLerp(minScale, maxScale, originalScale.x);
			var scaleCoef = Mathf.Abs(lastScaleCoef - originalScaleCoef);
			// Return time scales with the distance between the last and original scale on the
			// min–max range. For example, a last scale of 1.5 and an original of 1 gives 0.5 × 0.3
			// = 0.15 s.
			var durationToOriginal = duration * scaleCoef;
			Scaling(originalScale, durationToOriginal, () => { });
		}

		private void Scaling(Vector3 targetScale, float _duration, System.Action onCompleteAction)
		{
			_scalingEffect = transform.DOScale(targetScale, _duration)
					.SetUpdate(isIndependentUpdate: true)
					.OnComplete(()=>
					              {
						              // This flag check is what ends the loop: once deactivated, a
						              // leg's completion runs ToOriginalScaling instead of its
						              // next action.
						              if (isActivated)
						              {
							              onCompleteAction?.Invoke();
						              }
						              else
						              {
							              ToOriginalScaling();
						              }
	                              });
		}


	}
}
