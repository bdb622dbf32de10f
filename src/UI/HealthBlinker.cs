/*
 * Reacts to critical-HP and HP-restored signals. On critical HP it tints the HP image with the
 * critical color and starts the fader blinking. On restore it brings back the color captured in
 * Awake and stops the fader. Both subscriptions are tied to this component through AddTo.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Utility;

namespace UI
{
    [RequireComponent(typeof(ImageFader))]
    public class HealthBlinker : MonoBehaviour
    {
        [Header("Components")]
        [SerializeField] private ImageFader _fader;

        public Image HpTargetImage;
        public Color HpCriticalColor = Color.red;

        private Color _initialColor;

        private void Awake()
        {
            UISignals.CriticalHp.Subscribe(OnHpCritical).AddTo(this);
            UISignals.HpRestored.Subscribe(OnHpRestored).AddTo(this);
            _initialColor = HpTargetImage.color;
        }

        private void OnHpCritical(Unit unit)
        {
            HpTargetImage.color = HpCriticalColor;
            _fader.StartBlinking();
        }

        private void OnHpRestored(Unit unit)
        {
            HpTargetImage.color = _initialColor;
            _fader.StopRevert();
        }
    }
}
