/*
 * Small Unity helpers: setting alpha on UI colours, checks for live behaviours, stopping a
 * coroutine that may be null, and mapping world positions to canvas coordinates.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Utility
{
    public static class UnityExt
    {
        public static void SetAlpha(this Image image, float alphaValue)
        {
            // Color is a struct, so it must be copied, edited and written back for the change to
            // apply.
            var color = image.color;
            color.a = alphaValue;
            image.color = color;
        }
        public static void SetAlpha(this TMPro.TMP_Text text, float alphaValue)
        {
            var color = text.color;
            color.a = alphaValue;
            text.color = color;
        }

        /// <summary>
        /// Unity's overloaded null check also treats destroyed objects as null.
        /// </summary>
        public static bool IsActive(this MonoBehaviour behaviour) { return behaviour != null && behaviour.enabled; }
        public static bool IsAlive(this MonoBehaviour behaviour) { return behaviour != null; }
        /// <summary>
        /// A null coroutine is ignored, so callers can pass a handle that was never started.
        /// </summary>
        public static void Stop(this Coroutine coroutine, MonoBehaviour behaviour) { if (coroutine == null) return; behaviour.StopCoroutine(coroutine); }

        public static Vector2 WorldToCanvas(this Canvas canvas, Vector3 worldPos, Camera camera = null)
        {
            // Uses Camera.main when no camera is given.
            if (camera == null) camera = Camera.main;

            var viewportPos = camera.WorldToViewportPoint(worldPos);

            var rt = canvas.GetComponent<RectTransform>();

            // Maps viewport 0..1 to an offset from the canvas centre: with sizeDelta 1920x1080,
            // viewport (0.75, 0.5) gives (480, 0).
            return new Vector2(viewportPos.x * rt.sizeDelta.x - rt.sizeDelta.x * 0.5f, viewportPos.y * rt.sizeDelta.y - rt.sizeDelta.y * 0.5f);
        }
    }
}
