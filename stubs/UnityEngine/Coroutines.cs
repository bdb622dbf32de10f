// Stands in for Unity's coroutine machinery: YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame,
// CustomYieldInstruction (WaitForSecondsRealtime, WaitUntil, WaitWhile), AsyncOperation; the scheduler is internal.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal object m_Wait;              // what the coroutine is waiting on
        internal int m_ReadyFrame;           // not resumed before this frame
        internal double m_ResumeAt;          // WaitForSeconds: scaled time
        internal bool m_EndOfFrame;          // WaitForEndOfFrame
        internal bool m_WaitingChild;        // waiting on another Coroutine
        internal List<Coroutine> m_Waiters = new List<Coroutine>();

        internal Coroutine() { }
    }

    /// <summary>Waits seconds of scaled time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>Waits while keepWaiting is true (checked once per frame); instances can be yielded again.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double m_Until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0) m_Until = Time.s_Unscaled + waitTime;
                bool wait = Time.s_Unscaled < m_Until - 1e-6;
                if (!wait) Reset();
                return wait;
            }
        }

        public override void Reset() => m_Until = -1;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    /// <summary>Result of SceneManager.LoadSceneAsync: the load happens at the end of a frame once
    /// allowSceneActivation is true; then isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Unity's AsyncOperation also reports progress, which stops at 0.9 while
        /// allowSceneActivation is false; this stub has no progress.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// Only stored here; in Unity it sets the order in which queued async operations run.
        /// </summary>
        public int priority { get; set; }
        public bool isDone { get; internal set; }
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }

    internal static class CoroutineRunner
    {
        internal static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner.m_Destroyed || owner.m_GameObject.m_IsAsset || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            if (routine == null)
            {
                Debug.LogError("Coroutine couldn't be started: routine is null");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Root = routine };
            co.m_Stack.Push(routine);
            s_Running.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(Coroutine co)
        {
            if (co == null || co.m_Done) return;
            co.m_Done = true;
            foreach (Coroutine w in co.m_Waiters)
            {
                w.m_WaitingChild = false;
                w.m_ReadyFrame = Time.frameCount + 1;
            }
            co.m_Waiters.Clear();
        }

        internal static void StopWhere(Predicate<Coroutine> match)
        {
            if (s_Running.Count == 0) return;
            foreach (Coroutine co in s_Running.ToArray())
                if (!co.m_Done && match(co)) Stop(co);
        }

        /// <summary>Frame step 5: resumes every coroutine whose wait is over.</summary>
        internal static void Tick()
        {
            foreach (Coroutine co in s_Running.ToArray())
                if (Ready(co)) Advance(co);
            s_Running.RemoveAll(c => c.m_Done);
        }

        /// <summary>Frame step 7: resumes the coroutines that yielded WaitForEndOfFrame.</summary>
        internal static void EndOfFrame()
        {
            foreach (Coroutine co in s_Running.ToArray())
                if (!co.m_Done && co.m_EndOfFrame)
                {
                    co.m_EndOfFrame = false;
                    Advance(co);
                }
        }

        static bool Ready(Coroutine co)
        {
            if (co.m_Done || co.m_EndOfFrame || co.m_WaitingChild || Time.frameCount < co.m_ReadyFrame) return false;
            switch (co.m_Wait)
            {
                case WaitForSeconds _: return Time.s_Time >= co.m_ResumeAt - 1e-6;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void Advance(Coroutine co)
        {
            IEnumerator justPushed = null;
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.m_Done) return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    if (top == justPushed) { Wait(co, null); return; }   // a nested routine that never yielded costs a frame
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    co.m_Stack.Push(nested);
                    justPushed = nested;
                    continue;
                }
                Wait(co, y);
                return;
            }
        }

        static void Wait(Coroutine co, object y)
        {
            co.m_Wait = y;
            co.m_ReadyFrame = Time.frameCount + 1;
            switch (y)
            {
                case WaitForSeconds w: co.m_ResumeAt = Time.s_Time + w.m_Seconds; break;
                case WaitForEndOfFrame _: co.m_EndOfFrame = true; break;
                case CustomYieldInstruction c when !c.keepWaiting: co.m_Wait = null; break;   // first check at the yield
                case Coroutine child when !child.m_Done:
                    co.m_WaitingChild = true;
                    child.m_Waiters.Add(co);
                    break;
            }
        }

        // A finished coroutine resumes the ones waiting on it at once.
        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            Coroutine[] waiters = co.m_Waiters.ToArray();
            co.m_Waiters.Clear();
            foreach (Coroutine w in waiters)
            {
                if (w.m_Done) continue;
                w.m_WaitingChild = false;
                Advance(w);
            }
        }
    }
}
