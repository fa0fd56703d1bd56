using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Threading;

namespace Foundation.Common.Reactive
{
    /// <summary>
    /// Operators over <see cref="IObservable{T}"/>. Each returned observable subscribes to its
    /// source when it is subscribed to, and lets go of it when that subscription is disposed.
    /// </summary>
    public static class ObservableExtensions
    {
        /// <summary>An error from the source is thrown on the thread that reports it.</summary>
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(onNext, error => ExceptionDispatchInfo.Capture(error).Throw(), () => { });
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
        {
            return source.Subscribe(onNext, onError, () => { });
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            Check.NotNull(source, nameof(source));
            Check.NotNull(onNext, nameof(onNext));
            Check.NotNull(onError, nameof(onError));
            Check.NotNull(onCompleted, nameof(onCompleted));

            return source.Subscribe(new AnonymousObserver<T>(onNext, onError, onCompleted));
        }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            Check.NotNull(source, nameof(source));
            Check.NotNull(predicate, nameof(predicate));

            return new AnonymousObservable<T>(observer => source.Subscribe(new AnonymousObserver<T>(
                value =>
                {
                    if (predicate(value))
                    {
                        observer.OnNext(value);
                    }
                },
                observer.OnError,
                observer.OnCompleted)));
        }

        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector)
        {
            Check.NotNull(source, nameof(source));
            Check.NotNull(selector, nameof(selector));

            return new AnonymousObservable<TResult>(observer => source.Subscribe(new AnonymousObserver<T>(
                value => observer.OnNext(selector(value)),
                observer.OnError,
                observer.OnCompleted)));
        }

        /// <summary>Passes on only the values that are of type <typeparamref name="TResult"/>.</summary>
        public static IObservable<TResult> OfType<T, TResult>(this IObservable<T> source)
        {
            Check.NotNull(source, nameof(source));

            return new AnonymousObservable<TResult>(observer => source.Subscribe(new AnonymousObserver<T>(
                value =>
                {
                    if (value is TResult result)
                    {
                        observer.OnNext(result);
                    }
                },
                observer.OnError,
                observer.OnCompleted)));
        }

        /// <summary>Drops a value whose key equals the key of the value passed on before it.</summary>
        public static IObservable<T> DistinctUntilChanged<T, TKey>(this IObservable<T> source, Func<T, TKey> keySelector, IEqualityComparer<TKey> comparer)
        {
            Check.NotNull(source, nameof(source));
            Check.NotNull(keySelector, nameof(keySelector));
            Check.NotNull(comparer, nameof(comparer));

            return new AnonymousObservable<T>(observer =>
            {
                var gate = new object();
                var hasKey = false;
                var lastKey = default(TKey)!;
                return source.Subscribe(new AnonymousObserver<T>(
                    value =>
                    {
                        var key = keySelector(value);
                        lock (gate)
                        {
                            if (hasKey && comparer.Equals(lastKey, key))
                            {
                                return;
                            }

                            hasKey = true;
                            lastKey = key;
                        }

                        observer.OnNext(value);
                    },
                    observer.OnError,
                    observer.OnCompleted));
            });
        }

        /// <summary>
        /// Shares one subscription to the source among all observers, held while any is
        /// subscribed, and hands each new observer the last <paramref name="bufferSize"/> values.
        /// </summary>
        public static IObservable<T> Replay<T>(this IObservable<T> source, int bufferSize)
        {
            return new ReplayObservable<T>(Check.NotNull(source, nameof(source)), bufferSize);
        }

        /// <summary>
        /// Holds back the source's values; each <see cref="IFlushable.Flush"/> passes on the
        /// values held so far as one collection, possibly empty.
        /// </summary>
        public static IObservable<IReadOnlyCollection<T>> Buffer<T>(this IObservable<T> source, out IFlushable flushable)
        {
            var buffer = new BufferObservable<T>(Check.NotNull(source, nameof(source)));
            flushable = buffer;
            return buffer;
        }

        /// <summary>
        /// Collects values and passes them on as one collection once none has come for
        /// <paramref name="dueTime"/>.
        /// </summary>
        public static IObservable<IReadOnlyCollection<T>> BufferDebounce<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            Check.NotNull(source, nameof(source));

            return new AnonymousObservable<IReadOnlyCollection<T>>(observer =>
            {
                var gate = new object();
                var values = new List<T>();
                var timer = new Timer(_ =>
                {
                    List<T> batch;
                    lock (gate)
                    {
                        batch = new List<T>(values);
                        values.Clear();
                    }

                    if (batch.Count > 0)
                    {
                        observer.OnNext(batch);
                    }
                });
                var subscription = source.Subscribe(new AnonymousObserver<T>(
                    value =>
                    {
                        lock (gate)
                        {
                            values.Add(value);
                            timer.Change(dueTime, Timeout.InfiniteTimeSpan);
                        }
                    },
                    observer.OnError,
                    observer.OnCompleted));
                return new ActionDisposable(() =>
                {
                    subscription.Dispose();
                    timer.Dispose();
                });
            });
        }

        /// <summary>Passes on a value only once no newer one has come for <paramref name="dueTime"/>.</summary>
        public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            Check.NotNull(source, nameof(source));

            return new AnonymousObservable<T>(observer =>
            {
                var gate = new object();
                var hasValue = false;
                var latest = default(T)!;
                var timer = new Timer(_ =>
                {
                    T value;
                    lock (gate)
                    {
                        if (!hasValue)
                        {
                            return;
                        }

                        value = latest;
                        hasValue = false;
                    }

                    observer.OnNext(value);
                });
                var subscription = source.Subscribe(new AnonymousObserver<T>(
                    value =>
                    {
                        lock (gate)
                        {
                            latest = value;
                            hasValue = true;
                            timer.Change(dueTime, Timeout.InfiniteTimeSpan);
                        }
                    },
                    observer.OnError,
                    observer.OnCompleted));
                return new ActionDisposable(() =>
                {
                    subscription.Dispose();
                    timer.Dispose();
                });
            });
        }

        /// <summary>Keeps the source subscribed, and so working, until the returned subscription is disposed.</summary>
        public static IDisposable AsHot<T>(this IObservable<T> source)
        {
            return Check.NotNull(source, nameof(source)).Subscribe(new AnonymousObserver<T>(_ => { }, _ => { }, () => { }));
        }

        /// <summary>
        /// The next value the source gives, which for a replaying source may be one it already
        /// had. Fails with the source's error, or when it completes without a value.
        /// </summary>
        public static async Task<T> GetNextAsync<T>(this IObservable<T> source, CancellationToken cancellationToken = default)
        {
            Check.NotNull(source, nameof(source));

            var completion = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            using (cancellationToken.Register(() => completion.TrySetCanceled(cancellationToken)))
            using (source.Subscribe(new AnonymousObserver<T>(
                       value => completion.TrySetResult(value),
                       error => completion.TrySetException(error),
                       () => completion.TrySetException(new InvalidOperationException("The sequence completed without a value.")))))
            {
                return await completion.Task.ConfigureAwait(false);
            }
        }
    }
}
