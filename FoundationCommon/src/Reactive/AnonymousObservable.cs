using System;
using Foundation.Annotations;

namespace Foundation.Common.Reactive
{
    /// <summary>An observable whose subscription is a function.</summary>
    internal sealed class AnonymousObservable<T> : IObservable<T>
    {
        private readonly Func<IObserver<T>, IDisposable> _subscribe;

        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe)
        {
            _subscribe = subscribe;
        }

        /// <summary>
        /// A null observer is rejected before the function runs. The function's result is the
        /// subscription handed back.
        /// </summary>
        public IDisposable Subscribe(IObserver<T> observer)
        {
            return _subscribe(Check.NotNull(observer, nameof(observer)));
        }
    }

    /// <summary>An observer made of delegates.</summary>
    internal sealed class AnonymousObserver<T> : IObserver<T>
    {
        private readonly Action<T> _onNext;
        private readonly Action<Exception> _onError;
        private readonly Action _onCompleted;

        /// <summary>
        /// The Subscribe overloads in ObservableExtensions check these delegates for null before
        /// they reach here.
        /// </summary>
        public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            _onNext = onNext;
            _onError = onError;
            _onCompleted = onCompleted;
        }

        /// <summary>
        /// An exception from a delegate goes to whoever called the observer.
        /// </summary>
        public void OnNext(T value) => _onNext(value);

        public void OnError(Exception error) => _onError(error);

        public void OnCompleted() => _onCompleted();
    }
}
