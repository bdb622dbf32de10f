// Stand-in for DOTween's hidden DOTweenComponent: a DontDestroyOnLoad object made on the first tween whose
// Update advances every live tween, in creation order, by Time.deltaTime (or Time.unscaledDeltaTime after
// SetUpdate(true)). A tween starts being advanced on the frame after it was created, so a zero-duration tween
// applies at the next frame. A tween whose target was destroyed is killed silently.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    internal sealed class TweenRunner : MonoBehaviour
    {
        static TweenRunner instance;
        static readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween t)
        {
            if (instance == null)
            {
                tweens.Clear();   // tweens of a world the host has reset
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<TweenRunner>();
            }
            tweens.Add(t);
        }

        void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.killed || t.nested || t.paused || t.createdFrame == Time.frameCount) continue;
                if (t.TargetDestroyed) { t.killed = true; continue; }
                t.elapsed += t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                t.Goto(t.elapsed - t.delay);
                if (t.complete) t.killed = true;
            }
            tweens.RemoveAll(t => t.killed || t.nested);
        }
    }
}
