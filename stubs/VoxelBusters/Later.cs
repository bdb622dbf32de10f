// Stand-in helper shared (as a linked file) by the plug-in stand-ins; no vendor counterpart. Native plug-ins
// answer asynchronously: Later.Run queues a callback that a hidden DontDestroyOnLoad object runs in its
// Update on a later frame than the one it was queued in, in queue order. Raise skips destroyed handlers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StandIns
{
    internal sealed class Later : MonoBehaviour
    {
        static Later instance;
        readonly List<(int frame, Action action)> queue = new List<(int, Action)>();

        internal static void Run(Action action)
        {
            if (instance == null)
            {
                var go = new GameObject("[" + typeof(Later).Assembly.GetName().Name + "]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<Later>();
            }
            instance.queue.Add((Time.frameCount, action));
        }

        /// <summary>Raises an event, skipping handlers whose object was destroyed (e.g. by a host reset).</summary>
        internal static void Raise<T>(EventHandler<T> handler, object sender, T args)
        {
            if (handler == null) return;
            foreach (EventHandler<T> h in handler.GetInvocationList())
                if (!(h.Target is UnityEngine.Object o && o == null)) h(sender, args);
        }

        void Update()
        {
            int now = Time.frameCount;
            var due = queue.FindAll(q => q.frame < now);
            queue.RemoveAll(q => q.frame < now);
            foreach (var q in due) q.action();
        }
    }
}
