/*
 * Blinks TextMeshPro texts between their original alpha and zero whenever the component is
 * enabled; there is no switch to turn this off. The alphas recorded in Awake are restored on each
 * enable. Stop kills the tweens.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Utility
{
    public class TextFader : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text[] _texts;

        public float BlinkDuration = 1;
        public AnimationCurve EasingCurve = AnimationCurve.EaseInOut(0, 1, 1, 0);

        private readonly List<Tweener> _tweeners = new List<Tweener>();
        private float[] _initialAlpha;

        void Awake() { CacheAlpha(); }

        private void CacheAlpha()
        {
            _initialAlpha = new float[_texts.Length];
            for (var i = 0; i < _initialAlpha.Length; i++) { _initialAlpha[i] = _texts[i].color.a; }
        }

        void OnEnable()
        {
            // Clears earlier tweens so enabling again does not start a second tween on each text.
            KillSequences();

            for (var i = 0; i < _texts.Length; i++)
            {
                var txt = _texts[i];
                txt.SetAlpha(_initialAlpha[i]);
                // SetUpdate(true) runs on unscaled time, so the text keeps blinking when
                // Time.timeScale is 0.
                _tweeners.Add(txt.DOFade(0, BlinkDuration).SetEase(EasingCurve).SetLoops(-1, LoopType.Yoyo).SetUpdate(true));
            }
        }

        public void Stop() { KillSequences(); }

        private void KillSequences()
        {
            foreach (var t in _tweeners) { t.Kill(true); }
            _tweeners.Clear();
        }
    }
}
