using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Auth;
using Foundation.AuraPlatform.Auth.Elite;
using Foundation.Common.Data;
using Foundation.Common.Time;
using Suite.Service.CredentialManager;
using Suite.Service.Settings;

namespace Suite.Service.Account.Auth
{
    /// <summary>
    /// Creates the auth session of each client over the shared auth, billing and storage services.
    /// </summary>
    internal sealed class SuiteAuthSessionFactory : ISuiteAuthSessionFactory
    {
        /// <summary>
        /// Every dependency is held once by the factory and handed to each session it creates, so
        /// all sessions of one factory share the same service instances.
        /// </summary>
        private readonly IAuthApi _authApi;
        private readonly IBillingApi _billingApi;
        private readonly IPhase1Session _phase1Session;
        private readonly ICalendarTimeService _calendarTimeService;
        private readonly IDeviceService _deviceService;
        private readonly IAuthTokenDetailsProvider _tokenDetailsProvider;
        private readonly IClientScopeStorageCatalog _clientScopeStorageCatalog;
        private readonly IValueProviderCatalog _valueProviderCatalog;
        /// <summary>
        /// The trigger collection is passed on as it is, and the factory never enumerates it.
        /// </summary>
        private readonly IEnumerable<IRefreshAuthSessionTrigger> _refreshAuthSessionTriggers;
        private readonly ISuiteUserAliasProcessor _userAliasProcessor;
        private readonly ISuiteCredentialManagerInternal _credentialManager;
        private readonly ISuiteEnvironmentControl _environmentControl;

        public SuiteAuthSessionFactory(
            IAuthApi authApi,
            IBillingApi billingApi,
            IPhase1Session phase1Session,
            ICalendarTimeService calendarTimeService,
            IDeviceService deviceService,
            IAuthTokenDetailsProvider tokenDetailsProvider,
            IClientScopeStorageCatalog clientScopeStorageCatalog,
            IValueProviderCatalog valueProviderCatalog,
            IEnumerable<IRefreshAuthSessionTrigger> refreshAuthSessionTriggers,
            ISuiteUserAliasProcessor userAliasProcessor,
            ISuiteCredentialManagerInternal credentialManager,
            ISuiteEnvironmentControl environmentControl)
        {
            // Each dependency is checked once here, so Create adds no null checks of its own.
            _authApi = Check.NotNull(authApi, nameof(authApi));
            _billingApi = Check.NotNull(billingApi, nameof(billingApi));
            _phase1Session = Check.NotNull(phase1Session, nameof(phase1Session));
            _calendarTimeService = Check.NotNull(calendarTimeService, nameof(calendarTimeService));
            _deviceService = Check.NotNull(deviceService, nameof(deviceService));
            _tokenDetailsProvider = Check.NotNull(tokenDetailsProvider, nameof(tokenDetailsProvider));
            _clientScopeStorageCatalog = Check.NotNull(clientScopeStorageCatalog, nameof(clientScopeStorageCatalog));
            _valueProviderCatalog = Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));
            _refreshAuthSessionTriggers = Check.NotNull(refreshAuthSessionTriggers, nameof(refreshAuthSessionTriggers));
            _userAliasProcessor = Check.NotNull(userAliasProcessor, nameof(userAliasProcessor));
            _credentialManager = Check.NotNull(credentialManager, nameof(credentialManager));
            _environmentControl = Check.NotNull(environmentControl, nameof(environmentControl));
        }

        /// <summary>
        /// A new session is built on every call and nothing is cached per caller, so two calls with
        /// the same identity give two distinct session objects.
        /// </summary>
        public SuiteAuthSession Create(ClientIdentity callerIdentity)
        {
            return new SuiteAuthSession(
                callerIdentity,
                _authApi,
                _billingApi,
                _phase1Session,
                _calendarTimeService,
                _deviceService,
                _tokenDetailsProvider,
                _clientScopeStorageCatalog,
                _valueProviderCatalog,
                _refreshAuthSessionTriggers,
                _userAliasProcessor,
                _credentialManager,
                _tokenDetailsProvider,
                _environmentControl);
        }
    }
}
