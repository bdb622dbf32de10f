/*
 * Thin wrappers over a UniRx Subject that give a fire-and-subscribe event, with or without a
 * payload; Fire delivers synchronously to current subscribers, and later subscribers miss earlier
 * fires.
 */
using System;
using UniRx;

namespace SignalsFramework
{
    public class Signal : IObservable<Unit>
    {
        private readonly Subject<Unit> _signalStream = new Subject<Unit>();
        
        public void Fire()
        {
            _signalStream.OnNext(Unit.Default);
        }
        
        public IDisposable Subscribe(IObserver<Unit> observer)
        {
            // Only OnNext is forwarded, so a subscriber's completion and error handlers are never
            // reached through this.
            return _signalStream.Subscribe(observer.OnNext);
        }
    }

    public class Signal<T> : IObservable<T>
    {
        private readonly Subject<T> _signalStream = new Subject<T>();
        
        public void Fire(T data)
        {
            _signalStream.OnNext(data);
        }
        
        public IDisposable Subscribe(IObserver<T> observer)
        {
            return _signalStream.Subscribe(observer.OnNext);
        }
    }
}
