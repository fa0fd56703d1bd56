using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Composition.Lifetimes;
using Foundation.Rpc;
using Foundation.Rpc.Client;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Suite.Client.Account;
using Suite.Client.Communication;
using Suite.Common.Account;
using Suite.Common.Av.Communication;

namespace Program.Tests.ClientPlugins
{
    /// <summary>
    /// The service end of the client's proxies: takes the commands and queries they send, answers
    /// queries, and delivers callbacks to the client's subscribers as the service's callback
    /// channel would.
    /// </summary>
    internal sealed class ServiceStandIn : IServiceManagement, ICallbackObservable
    {
        private readonly List<(Type Type, Action<Callback> Deliver)> _subscribers = new List<(Type, Action<Callback>)>();

        public List<Command> Executed { get; } = new List<Command>();

        public Func<Query, Response> Answer { get; set; } = query => throw new ServiceCommunicationException("No answer for " + query.GetType().Name);

        public bool IsReachable { get; set; } = true;

        public void Push(Callback callback)
        {
            List<Action<Callback>> deliveries;
            lock (_subscribers)
            {
                deliveries = _subscribers.Where(s => s.Type.IsInstanceOfType(callback)).Select(s => s.Deliver).ToList();
            }

            deliveries.ForEach(deliver => deliver(callback));
        }

        public IObservable<TCallback> GetObservable<TCallback>() where TCallback : Callback => new CallbackStream<TCallback>(this);

        public void SubscribeToEvents()
        {
        }

        public void UnsubscribeFromEvents()
        {
        }

        public Response SendQuery(Query query)
        {
            if (!IsReachable)
            {
                throw new ServiceCommunicationException("The service is not reachable.");
            }

            return Answer(query);
        }

        public Task<Response> SendQueryAsync(Query query) => Task.FromResult(SendQuery(query));

        public void Execute(Command command)
        {
            if (!IsReachable)
            {
                throw new ServiceCommunicationException("The service is not reachable.");
            }

            lock (Executed)
            {
                Executed.Add(command);
            }
        }

        public Task ExecuteAsync(Command command)
        {
            Execute(command);
            return Task.CompletedTask;
        }

        private sealed class CallbackStream<TCallback> : IObservable<TCallback> where TCallback : Callback
        {
            private readonly ServiceStandIn _service;

            public CallbackStream(ServiceStandIn service) => _service = service;

            public IDisposable Subscribe(IObserver<TCallback> observer)
            {
                (Type, Action<Callback>) subscriber = (typeof(TCallback), callback => observer.OnNext((TCallback)callback));
                lock (_service._subscribers)
                {
                    _service._subscribers.Add(subscriber);
                }

                return new Unsubscriber(() =>
                {
                    lock (_service._subscribers)
                    {
                        _service._subscribers.Remove(subscriber);
                    }
                });
            }
        }

        private sealed class Unsubscriber : IDisposable
        {
            private Action _action;

            public Unsubscriber(Action action) => _action = action;

            public void Dispose() => Interlocked.Exchange(ref _action, null)?.Invoke();
        }
    }

    /// <summary>
    /// A region of the window without a window: it records which page each navigation asked for.
    /// </summary>
    internal sealed class RegionStandIn : IRegionLeasing, IRegionNavigation, IOwnership<IRegionNavigation>
    {
        public List<Type> Navigated { get; } = new List<Type>();

        public Region Region { get; private set; }

        public IRegionNavigation Owned => this;

        public IOwnership<IRegionNavigation> LeaseRegionNavigation(Region region)
        {
            Region = region;
            return this;
        }

        public TViewModel Navigate<TViewModel>(TViewModel viewModel) where TViewModel : class, IViewModel
        {
            lock (Navigated)
            {
                Navigated.Add(typeof(TViewModel));
            }

            return viewModel;
        }

        public TViewModel Navigate<TViewModel>(params ExplicitDependency[] dependencies) where TViewModel : class, IViewModel
        {
            lock (Navigated)
            {
                Navigated.Add(typeof(TViewModel));
            }

            return null;
        }

        public void Clear()
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The signed-in user's state; premium or not as the test needs.
    /// </summary>
    internal sealed class AuthStateStandIn : IAuthStateService
    {
        public AuthStateStandIn(bool isPremium)
        {
            AuthState = AuthState.Unauthorized with { Subscription = new SubscriptionInfo { IsActive = isPremium, IsPremium = isPremium } };
        }

        public event EventHandler<Foundation.Common.ValueEventArgs<AuthStateChangedData>> AuthStateChanged;

        public AuthState AuthState { get; }
    }

    /// <summary>
    /// Without a window the calling thread stands for the UI thread.
    /// </summary>
    internal sealed class CallingThreadScheduler : IUIThreadScheduler
    {
        public bool CheckAccess() => true;

        public T Invoke<T>(Func<T> func) => func();

        public Task<T> InvokeAsync<T>(Func<T> func, CancellationToken cancellationToken) => Task.FromResult(func());

        public IUIThreadSchedulerFrame CreateFrame() => throw new NotSupportedException("No dispatcher frames without a window.");
    }

    internal sealed class NoInvalidationActions : ICommunicationInvalidatedActions
    {
        public IDisposable RegisterAction(string componentName, Func<Task> invalidateAsyncFunc) => new Foundation.Common.DisposableBag();
    }

    /// <summary>
    /// A quarantined file as the service reports it.
    /// </summary>
    [Serializable]
    internal sealed class QuarantinedFile : IQuarantinedItem
    {
        public QuarantinedFile(string path, long quarantinedAt)
        {
            Id = Guid.NewGuid();
            OriginalLocation = path;
            QuarantinedAt = quarantinedAt;
            Threats = new[] { new ThreatInfo("Test.Threat", "Trojan", "Found by the test", path) };
        }

        public Guid Id { get; }

        public string OriginalLocation { get; }

        public long QuarantinedAt { get; }

        public IReadOnlyCollection<ThreatInfo> Threats { get; }

        public bool Equals(IQuarantinedItem other) => other != null && other.Id == Id;

        public void GetObjectData(SerializationInfo info, StreamingContext context) => info.AddValue(nameof(Id), Id);
    }

    internal static class Wait
    {
        /// <summary>
        /// Commands and throttled updates finish on pool threads; this waits for their effect.
        /// </summary>
        public static async Task UntilAsync(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (!condition())
            {
                if (DateTime.UtcNow > deadline)
                {
                    throw new TimeoutException("The expected state was not reached.");
                }

                await Task.Delay(20).ConfigureAwait(false);
            }
        }
    }
}
