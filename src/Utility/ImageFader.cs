/*
 * Blinks a set of UI Images by looping their alpha between the value stored in Awake and
 * BlinkEndValue. Alphas and images are matched by index, so CacheAlpha must be called again if the
 * images or their alpha change. Blinking starts in OnEnable when AutoActive is set, otherwise
 * through StartBlinking, and StopRevert kills the tweens and restores the stored alphas.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Utility
{
	public class ImageFader : MonoBehaviour
	{
		public float BlinkDuration = 1;
		public AnimationCurve EasingCurve = AnimationCurve.EaseInOut(0, 1, 1, 0);
		/// <summary>
		/// Alpha each blink reaches; it is zero unless set in the Inspector.
		/// </summary>
		public float BlinkEndValue;
		[SerializeField]
		private Image[] _imageCache;

		[Header("Activate in OnEnable")]
		[Tooltip("If you want to control this component from the script - set this to false")]
		public bool AutoActive = true;

		private readonly List<Tweener> _tweeners = new List<Tweener>();
		private float[] _initialAlpha;

		void Awake() { CacheAlpha(); }

		public void CacheAlpha()
		{
			_initialAlpha = new float[_imageCache.Length];
			for (var i = 0; i < _initialAlpha.Length; i++) { _initialAlpha[i] = _imageCache[i].color.a; }
		}

		void OnEnable()
		{
			if (AutoActive) { StartBlinking(); }
		}

		public void StartBlinking()
		{
			KillSequences();

			for (var i = 0; i < _imageCache.Length; i++)
			{
				var img = _imageCache[i];
				// Restores the stored alpha first so the blink always starts from the same point.
				img.SetAlpha(_initialAlpha[i]);

				// Loops endlessly, fading to BlinkEndValue and back, until KillSequences runs.
				_tweeners.Add(img.DOFade(BlinkEndValue, BlinkDuration).SetEase(EasingCurve).SetLoops(-1, LoopType.Yoyo));
			}
		}

		private void KillSequences()
		{
			foreach (var t in _tweeners) { t.Kill(true); }
			_tweeners.Clear();
		}

		public void StopRevert() { KillSequences(); RevertToInitialState(); }
		public void RevertToInitialState() { for (var i = 0; i < _imageCache.Length; i++) { var img = _imageCache[i]; img.SetAlpha(_initialAlpha[i]); } }
	}
}
