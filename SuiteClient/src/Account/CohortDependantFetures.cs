/*
 * Exposes which paid features are available as bindable properties, derived live from the current
 * subscription cohort. Nothing is cached: each getter reads the auth state service on every
 * access. Initialize must be called to hook AuthStateChanged. After that, every auth change raises
 * PropertyChanged for all three flags so bindings re-read them, even when the cohort did not
 * change. Dispose unhooks the handler.
 */
using Foundation.Annotations;
using Foundation.Auth;
using Foundation.Common;
using Foundation.Composition;

namespace Suite.Client.Account
{
    internal sealed class CohortDependantFetures : NotifyPropertyChanged, ICohortDependantFeatures, IInitializable, System.IDisposable
    {
        private readonly IAuthStateService _authStateService;
        public CohortDependantFetures(IAuthStateService authStateService)
        {
            _authStateService = Check.NotNull(authStateService, nameof(authStateService));
        }

        /// <summary>
        /// All three flags use the same rule: true for every cohort except Free.
        /// </summary>
        public bool IsTotalCleanerAvailable => _authStateService.AuthState.Subscription.Cohort != Cohort.Free;
        public bool IsUltraVpnAvailable => _authStateService.AuthState.Subscription.Cohort != Cohort.Free;
        public bool IsIdentityAvalable => _authStateService.AuthState.Subscription.Cohort != Cohort.Free;

        public void Initialize()
        {
            _authStateService.AuthStateChanged += HandleAuthStateChanged;
        }

        public void Dispose()
        {
            _authStateService.AuthStateChanged -= HandleAuthStateChanged;
        }

        private void HandleAuthStateChanged(object sender, Foundation.Common.ValueEventArgs<Suite.Common.Account.AuthStateChangedData> e)
        {
            RaisePropertyChanged(nameof(IsUltraVpnAvailable));
            RaisePropertyChanged(nameof(IsTotalCleanerAvailable));
            RaisePropertyChanged(nameof(IsIdentityAvalable));
        }
    }
}
