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
    /// A region of the window without a window: it records which page each navigation asked for.
    /// </summary>
    internal sealed class RegionStandIn : IRegionLeasing, IRegionNavigation, IOwnership<IRegionNavigation>
    {
        /// <summary>
        /// Records the type argument of Navigate, not the runtime type of the view model.
        /// </summary>
        public List<Type> Navigated { get; } = new List<Type>();

        public Region Region { get; private set; }

        public IRegionNavigation Owned => this;

        public IOwnership<IRegionNavigation> LeaseRegionNavigation(Region region)
        {
            // Only the last leased region is kept.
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

            // Navigating by type builds nothing, so such callers get null.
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
            // Never signed in, but with a subscription whose active and premium flags both follow
            // isPremium.
            AuthState = AuthState.Unauthorized with { Subscription = new SubscriptionInfo { IsActive = isPremium, IsPremium = isPremium } };
        }

        /// <summary>
        /// Never raised, because the state does not change for the test's lifetime.
        /// </summary>
        public event EventHandler<Foundation.Common.ValueEventArgs<AuthStateChangedData>> AuthStateChanged;

        public AuthState AuthState { get; }
    }

    /// <summary>
    /// Without a window the calling thread stands for the UI thread.
    /// </summary>
    internal sealed class CallingThreadScheduler : IUIThreadScheduler
    {
        /// <summary>
        /// Always true, so callers never marshal. Their work runs inline on whichever thread calls.
        /// </summary>
        public bool CheckAccess() => true;

        public T Invoke<T>(Func<T> func) => func();

        /// <summary>
        /// Runs synchronously and ignores the token. An exception from func is thrown here rather
        /// than as a faulted task.
        /// </summary>
        public Task<T> InvokeAsync<T>(Func<T> func, CancellationToken cancellationToken) => Task.FromResult(func());

        public IUIThreadSchedulerFrame CreateFrame() => throw new NotSupportedException("No dispatcher frames without a window.");
    }

    internal sealed class NoInvalidationActions : ICommunicationInvalidatedActions
    {
        /// <summary>
        /// Returns an empty bag. Registrations are kept nowhere, so these actions never run.
        /// </summary>
        public IDisposable RegisterAction(string componentName, Func<Task> invalidateAsyncFunc) => new Foundation.Common.DisposableBag();
    }

    /// <summary>
    /// A quarantined file as the service reports it: serialized by name, as the service's own
    /// quarantined item is.
    /// </summary>
    [Serializable]
    [KnownType(typeof(List<ThreatInfo>))]
    internal sealed class QuarantinedFile : IQuarantinedItem
    {
        public QuarantinedFile(string path, long quarantinedAt)
        {
            // A new Id for each file, so two files with the same path stay distinct under Equals.
            Id = Guid.NewGuid();
            OriginalLocation = path;
            QuarantinedAt = quarantinedAt;
            Threats = new List<ThreatInfo> { new ThreatInfo("Test.Threat", "Trojan", "Found by the test", path) };
        }

        /// <summary>
        /// Reads the same names that GetObjectData writes. A renamed property must change both
        /// places.
        /// </summary>
        private QuarantinedFile(SerializationInfo info, StreamingContext context)
        {
            Id = (Guid)info.GetValue(nameof(Id), typeof(Guid));
            OriginalLocation = info.GetString(nameof(OriginalLocation));
            QuarantinedAt = info.GetInt64(nameof(QuarantinedAt));
            Threats = (List<ThreatInfo>)info.GetValue(nameof(Threats), typeof(List<ThreatInfo>));
        }

        public Guid Id { get; }

        public string OriginalLocation { get; }

        public long QuarantinedAt { get; }

        public IReadOnlyCollection<ThreatInfo> Threats { get; }

        /// <summary>
        /// Equality uses only the Id and ignores the path and the threats.
        /// </summary>
        public bool Equals(IQuarantinedItem other) => other != null && other.Id == Id;

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(Id), Id);
            info.AddValue(nameof(OriginalLocation), OriginalLocation);
            info.AddValue(nameof(QuarantinedAt), QuarantinedAt);
            // Written as a List to match the KnownType attribute and the cast in the deserializing
            // constructor.
            info.AddValue(nameof(Threats), Threats.ToList());
        }
    }
}
