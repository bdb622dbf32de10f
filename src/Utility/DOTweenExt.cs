/*
 * Adds an alpha tween for TextMeshPro text, which TextFader uses for blinking.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace Utility
{
    public static class DOTweenExt
    {
        public static Tweener DOFade(this TMPro.TMP_Text target, float endValue, float duration)
        {
            // ToAlpha changes only the alpha channel; SetTarget lets DOTween find and kill the
            // tween by this text.
            return DOTween.ToAlpha(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);
        }
    }
}
