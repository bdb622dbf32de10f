// Stand-in for UniRx: Subject<T> and Unit (thin layers over System.Reactive), DisposableExtensions.AddTo
// (disposed when the component's GameObject is destroyed) and MainThreadDispatcher (coroutines on a
// DontDestroyOnLoad keeper, so they outlive the caller). Subscribe(Action<T>) comes from System.Reactive.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public struct Unit : IEquatable<Unit>
    {
        public static Unit Default => default(Unit);
        public bool Equals(Unit other) => true;
        public override bool Equals(object obj) => obj is Unit;
        public override int GetHashCode() => 0;
        public override string ToString() => "()";
    }

    /// <summary>UniRx's Subject: System.Reactive's Subject (sealed there, so wrapped).</summary>
    public sealed class Subject<T> : System.Reactive.Subjects.ISubject<T>, IDisposable
    {
        readonly System.Reactive.Subjects.Subject<T> inner = new System.Reactive.Subjects.Subject<T>();

        public void OnNext(T value) => inner.OnNext(value);
        public void OnError(Exception error) => inner.OnError(error);
        public void OnCompleted() => inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
        public void Dispose() => inner.Dispose();
    }

    public static class DisposableExtensions
    {
        /// <summary>Disposes the subscription when the component's GameObject is destroyed.</summary>
        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
        {
            if (gameObjectComponent == null)
            {
                disposable.Dispose();
                return disposable;
            }
            var go = gameObjectComponent.gameObject;
            var trigger = go.GetComponent<ObservableDestroyTrigger>();
            if (trigger == null) trigger = go.AddComponent<ObservableDestroyTrigger>();
            trigger.disposables.Add(disposable);
            return disposable;
        }
    }

    /// <summary>Hidden component that disposes what was added to its GameObject when that is destroyed.</summary>
    public sealed class ObservableDestroyTrigger : MonoBehaviour
    {
        internal readonly List<IDisposable> disposables = new List<IDisposable>();

        void OnDestroy()
        {
            foreach (var d in disposables.ToArray()) d.Dispose();
            disposables.Clear();
        }
    }

    /// <summary>Runs coroutines on a DontDestroyOnLoad keeper object, made on first use.</summary>
    public sealed class MainThreadDispatcher : MonoBehaviour
    {
        static MainThreadDispatcher instance;

        static MonoBehaviour Keeper
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("MainThreadDispatcher");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<MainThreadDispatcher>();
                }
                return instance;
            }
        }

        public static new Coroutine StartCoroutine(IEnumerator routine) => Keeper.StartCoroutine(routine);

        /// <summary>A coroutine that yields only null, stepped once per frame (here: an ordinary coroutine).</summary>
        public static void StartUpdateMicroCoroutine(IEnumerator routine) => Keeper.StartCoroutine(routine);
    }
}
