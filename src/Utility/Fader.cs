/*
 * Makes a set of renderers blink by looping each material's alpha between its starting value and
 * zero. Awake copies the renderers' materials and records each one's alpha, index for index.
 * StartBlinking, called from OnEnable when AutoActive is set or from other scripts, restores those
 * alphas and starts endless yoyo tweens. StopRevert kills the tweens and puts the starting alphas
 * back.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace Utility
{
    public class Fader : MonoBehaviour
    {
        [SerializeField][HideInInspector]
        private Renderer[] _childRenderers;

        public float BlinkDuration = 1;
        public AnimationCurve EasingCurve = AnimationCurve.EaseInOut(0, 1, 1, 0);

        [Header("Activate in OnEnable")]
        [Tooltip("If you want to control this component from the script - set this to false")]
        public bool AutoActive = true;

        private readonly List<Material> _materials = new List<Material>();
        private readonly List<Tweener> _tweeners = new List<Tweener>();
        private float[] _initialAlpha;
        
        void Awake() { CacheMaterials(); }
        private void CacheMaterials()
        {
            // Renderer.materials returns this renderer's own material instances, so the fading
            // does not touch shared materials.
            foreach (var r in _childRenderers) { _materials.AddRange(r.materials); }
            _initialAlpha = new float[_materials.Count];
            for (var i = 0; i < _initialAlpha.Length; i++) { _initialAlpha[i] = _materials[i].color.a; }
        }

        void OnEnable() { if (AutoActive) StartBlinking(); }

        public void StartBlinking()
        {
            // Kills any running tweens first so repeated calls never stack two tweens on one
            // material.
            KillSequences();
            for (var i = 0; i < _materials.Count; i++)
            {
                var mtr = _materials[i];
                var color = mtr.color;
                // Resets to the recorded alpha so each loop starts from the original, not from
                // where an earlier tween stopped.
                color.a = _initialAlpha[i];
                mtr.color = color;
                color.a = 0;
                // Loops -1 with Yoyo fades to zero and back forever until killed.
                _tweeners.Add(mtr.DOColor(color, BlinkDuration).SetEase(EasingCurve).SetLoops(-1, LoopType.Yoyo));
            }
        }

        private void KillSequences()
        {
            // Kill(true) completes each tween before removing it; the list is then cleared for the
            // next start.
            foreach (var t in _tweeners) { t.Kill(true); }
            _tweeners.Clear();
        }

        public void StopRevert() { KillSequences(); RevertToInitialState(); }
        public void RevertToInitialState() { for (var i = 0; i < _materials.Count; i++) { var mtr = _materials[i]; var color = mtr.color; color.a = _initialAlpha[i]; mtr.color = color; color.a = 0; } }
    }
}
