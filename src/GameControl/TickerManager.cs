/*
 * Shows short messages in a sliding, fading text banner. Any code can raise the static SendTicker
 * signal, and each instance that subscribed in Awake plays the message unless a game over is
 * running and EvenAfterGameOver is off. Each new message kills the running tweens and restarts the
 * banner from its appear position.
 */
using DG.Tweening;
using System.Collections.Generic;
using SignalsFramework;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using Utility;
using System;
using UniRx;

namespace GameControl
{
    public class TickerManager : MonoBehaviour
    {
        public static readonly Signal<string> SendTicker = new Signal<string>();

        [SerializeField]
        float _animationDuration;
        [SerializeField]
        float _fadeInDuration;
        [SerializeField]
        float _fadeOutDuration;
        [SerializeField]
        float _fadeOutDurationDelay;
        [SerializeField]
        AnimationCurve _tickerAnimationCurve;
        [SerializeField]
        float _appearPositionVector2X;
        [SerializeField]
        float _disappearPositionVector2X;
        [Header("Usage")]
        public bool EvenAfterGameOver;

        [Header("Ticker Components")]
        [SerializeField]
        RectTransform _tickerGameObject;
        [SerializeField]
        TMP_Text _tickerMeshProUgui;
        /// <summary>
        /// Holds the tweens of the current message so the next message can kill them; otherwise an
        /// older fade-out's completion could hide the new banner.
        /// </summary>
        readonly List<Tween> _currentTween = new List<Tween>();
        IDisposable _subscription;

        void Awake()
        {
            // AddTo ties the subscription to this component's lifetime; UnSubscribe ends it
            // sooner.
            _subscription = SendTicker.Subscribe(LaunchTicker).AddTo(this);
        }
        public void UnSubscribe()
        {
            _subscription?.Dispose();
        }
        public void LaunchTicker(string message)
        {
            if (GameManager.Instance.GameOverRunning && !EvenAfterGameOver)
            {
                return;
            }

            _tickerMeshProUgui.text = message;
            AnimationTween();
        }
        void AnimationTween()
        {
            foreach (var t in _currentTween)
            {
                t.Kill();
                // A zero-duration fade sets alpha to 0 at once, so the new message fades in from
                // transparent.
                _tickerMeshProUgui.DOFade(0f, 0f);
            }
            _currentTween.Clear();

            _tickerGameObject.anchoredPosition = new Vector2(_appearPositionVector2X, _tickerGameObject.anchoredPosition.y);
            _tickerGameObject.gameObject.SetActive(true);

            // All tweens run on unscaled time. Movement starts with the fade-in and lasts
            // _animationDuration, and the fade-out waits for the fade-in to end plus the delay.
            // With fade-in 0.3, delay 1 and fade-out 0.5, the text is gone and the banner
            // deactivated at 1.8 s, wherever the move has reached.
            Tween fadeInTween = _tickerMeshProUgui.DOFade(1f, _fadeInDuration).SetUpdate(true)
                .OnStart(() =>
                {
                    Tween moveTween = _tickerGameObject
                        .DOAnchorPosX(_disappearPositionVector2X, _animationDuration).SetUpdate(true)
                        .SetEase(_tickerAnimationCurve);
                    _currentTween.Add(moveTween);
                })
                .OnComplete(() =>
                {
                    Tween fadeOutTween = _tickerMeshProUgui.DOFade(0f, _fadeOutDuration).SetUpdate(true)
                        .SetDelay(_fadeOutDurationDelay)
                        .OnComplete(() =>
                    {
                        _tickerGameObject.gameObject.SetActive(false);
                    });
                    _currentTween.Add(fadeOutTween);
                });
            _currentTween.Add(fadeInTween);
        }
    }
}
