/*
 * Client-side authentication: sends sign-in, email confirmation, sign-out and credential-check
 * commands through the service management layer and tracks the current AuthState. The state
 * changes only inside UpdateAuthState, which is reached from server AuthStateCallback messages
 * subscribed in the constructor and from connection-loss routines registered in Initialize. Each
 * update sets the property and raises AuthStateChanged under one lock. Passwords are serialized
 * from SecureString and passed through ObjectProtector.ProtectBytes before going into a command.
 * Command communication failures are rethrown as AuthorizationException, while a failed state
 * query falls back to Unauthorized; Initialize wires up connection-loss handling and Dispose
 * releases what was collected in the bag.
 */
using System;
using System.Security;
using System.ServiceModel;
using System.Threading.Tasks;
using Suite.Client.Communication;
using Suite.Common.Account;
using Suite.Common.Communication.Callbacks;
using Suite.Common.Communication.Commands;
using Suite.Common.Communication.Faults;
using Suite.Common.Communication.Queries;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Reactive;
using Foundation.Common.Security;
using Foundation.Common.Serialization;
using Foundation.Composition;
using Foundation.Rpc;
using Foundation.Rpc.Client;
using Foundation.Sdk.Composition.Modularity;
using Microsoft.Extensions.Logging;

namespace Suite.Client.Account
{
    internal sealed class AuthControlService : IAuthControlService, IAuthStateService, IInitializable, IDisposable
    {
        private readonly ILogger _logger;
        private readonly IServiceManagement _serviceManagement;
        private readonly IInitializationRoutines _initializationRoutines;
        private readonly IPluginInitializationRoutines _pluginInitializationRoutines;
        private readonly Suite.Client.Communication.ICommunicationInvalidatedActions _communicationInvalidatedActions;
        private readonly IChannelInvalidationRoutines _channelInvalidationRoutines;
        /// <summary>
        /// Serializes UpdateAuthState calls coming from the callback stream and from
        /// connection-loss routines, so each assignment is paired with its own event raise.
        /// </summary>
        private readonly object _syncLock;
        /// <summary>
        /// Collects the callback subscription from the constructor and the root action registration
        /// from Initialize, so Dispose releases both.
        /// </summary>
        private readonly DisposableBag _eventSubscriptions;

        /// <summary>
        /// Backing delegate shared by the explicit event accessors and the null-conditional invoke
        /// in UpdateAuthState.
        /// </summary>
        private EventHandler<ValueEventArgs<AuthStateChangedData>> _authStateChanged;
        private AuthState _authState;

        public AuthControlService(ILogger<AuthControlService> logger,
            IServiceManagement serviceManagement,
            IInitializationRoutines initializationRoutines,
            IPluginInitializationRoutines pluginInitializationRoutines,
            Suite.Client.Communication.ICommunicationInvalidatedActions communicationInvalidatedActions,
            IChannelInvalidationRoutines channelInvalidationRoutines,
            ICallbackObservable callbackObservable)
        {
            _eventSubscriptions = new DisposableBag(1);

            Check.NotNull(logger, nameof(logger));
            Check.NotNull(serviceManagement, nameof(serviceManagement));
            Check.NotNull(initializationRoutines, nameof(initializationRoutines));
            Check.NotNull(pluginInitializationRoutines, nameof(pluginInitializationRoutines));
            Check.NotNull(communicationInvalidatedActions, nameof(communicationInvalidatedActions));
            Check.NotNull(channelInvalidationRoutines, nameof(channelInvalidationRoutines));
            Check.NotNull(callbackObservable, nameof(callbackObservable));

            _logger = logger;
            _serviceManagement = serviceManagement;
            _initializationRoutines = initializationRoutines;
            _pluginInitializationRoutines = pluginInitializationRoutines;
            _communicationInvalidatedActions = communicationInvalidatedActions;
            _channelInvalidationRoutines = channelInvalidationRoutines;
            _syncLock = new object();

            // Subscribed in the constructor, so server callbacks can update the state even before
            // Initialize runs.
            _eventSubscriptions.Add(callbackObservable.GetObservable<AuthStateCallback>().Subscribe(HandleAuthStateChanged));

            // Assigned through the property rather than UpdateAuthState, so no AuthStateChanged
            // event is raised for the starting value.
            AuthState = AuthState.Unauthorized;
        }

        public event EventHandler<ValueEventArgs<AuthStateChangedData>> AuthStateChanged
        {
            add => _authStateChanged += value;
            remove => _authStateChanged -= value;
        }

        public AuthState AuthState
        {
            get => _authState;
            private set => _authState = value;
        }

        /// <summary>
        /// Sign-in never sets AuthState itself; the state here changes only through a callback or a
        /// connection-loss routine.
        /// </summary>
        public async Task SignInAsync(string email, SecureString password)
        {
            Check.NotNull(email, nameof(email));
            Check.NotNull(password, nameof(password));

            _logger.LogTrace("Signing in");

            try
            {
                using (var secureStringSerializer = new SecureStringSerializer(password))
                {
                    // Both using blocks stay open until the command and the plugin initialization
                    // have finished, after which the command and the serializer are disposed.
                    using (var command = new SignInCommand(email, ObjectProtector.ProtectBytes(secureStringSerializer.Serialize())))
                    {
                        await _serviceManagement.ExecuteAsync(command).ConfigureAwait(false);

                        // Plugin initialization runs only after the sign-in command succeeds; a
                        // ServiceCommunicationException from it is wrapped the same way, while
                        // other exception types propagate unchanged.
                        await _pluginInitializationRoutines.InitializeAsync().ConfigureAwait(false);
                    }
                }
            }
            catch (ServiceCommunicationException e)
            {
                _logger.LogTrace(e, "Failed to sign in");

                throw new AuthorizationException("Authorization failed", e);
            }
        }

        /// <summary>
        /// Only email is checked; code is passed to the command as given.
        /// </summary>
        public async Task ConfirmEmailAsync(string email, string code)
        {
            Check.NotNull(email, nameof(email));

            try
            {
                var command = new ConfirmEmailCommand(email, code);
                await _serviceManagement.ExecuteAsync(command).ConfigureAwait(false);

                await _pluginInitializationRoutines.InitializeAsync().ConfigureAwait(false);
            }
            catch (ServiceCommunicationException e)
            {
                throw new AuthorizationException("Confirm email failed", e);
            }
        }

        /// <summary>
        /// Sign-out leaves AuthState alone; any new state must arrive by callback.
        /// </summary>
        public async Task SignOutAsync()
        {
            _logger.LogTrace("Signing out");

            try
            {
                var command = new SignOutCommand();
                await _serviceManagement.ExecuteAsync(command).ConfigureAwait(false);
            }
            catch (ServiceCommunicationException e)
            {
                _logger.LogTrace(e, "Failed to sign out");

                throw new AuthorizationException("Signing out failed", e);
            }
        }

        public void Dispose()
        {
            _eventSubscriptions.Dispose();
        }

        public void Initialize()
        {
            _logger.LogTrace("Initializing");

            // SignOutOnConnectionLossAsync is called right here, so its state query starts during
            // Initialize and the resulting Task is what gets registered.
            _initializationRoutines.RegisterInitializationRoutine(SignOutOnConnectionLossAsync("Failed to connect"));
            // The lambda starts a fresh state query each time the root action fires; the returned
            // registration goes into the bag so Dispose removes it.
            _eventSubscriptions.Add(_communicationInvalidatedActions.RegisterRootAction(() => SignOutOnConnectionLossAsync("Server shut down")));
            // Registered as a lambda as well, so every channel invalidation triggers its own
            // query; the return value is not kept.
            _channelInvalidationRoutines.RegisterInvalidationRoutine(() => SignOutOnConnectionLossAsync("Connection was lost"));
        }

        public async Task CheckCredentialsAsync(string email, SecureString password)
        {
            Check.NotNull(email, nameof(email));
            Check.NotNull(password, nameof(password));

            _logger.LogTrace("Checking credentials");

            try
            {
                using (var serializer = new SecureStringSerializer(password))
                {
                    using (var command = new CheckCredentialsCommand(email, ObjectProtector.ProtectBytes(serializer.Serialize())))
                    {
                        await _serviceManagement.ExecuteAsync(command).ConfigureAwait(false);
                    }
                }
            }
            catch (ServiceCommunicationException e)
            {
                var description = "Checking credentials failed";

                // The message changes only when the inner exception is a
                // FaultException<GenericOperationFault> whose Detail.Details is
                // InvalidCredentialsFault. A wrong password gives "Invalid email or password",
                // while any other failure keeps the generic text.
                var faultException = e.InnerException as FaultException<GenericOperationFault>;

                if (faultException != null)
                {
                    if (faultException.Detail.Details is InvalidCredentialsFault)
                    {
                        description = "Invalid email or password";
                    }
                }

                _logger.LogTrace(e, description);

                throw new AuthorizationException(description, e);
            }
        }

        /// <summary>
        /// A ServiceCommunicationException collapses to Unauthorized, so a server that cannot be
        /// reached after a connection loss leaves the client signed out. Other exception types
        /// propagate to the caller.
        /// </summary>
        private async Task<AuthState> GetNewAuthStateAsync()
        {
            try
            {
                var authStateQuery = new AuthStateQuery();
                var result = await _serviceManagement.RequestAsync<AuthStateResponse>(authStateQuery).ConfigureAwait(false);
                return result.AuthState;
            }
            catch (ServiceCommunicationException e)
            {
                _logger.LogError(e, "Failed to retrieve new auth state");

                return AuthState.Unauthorized;
            }
        }

        /// <summary>
        /// Runs on whatever thread the observable delivers on and forwards the server-supplied
        /// reason unchanged.
        /// </summary>
        private void HandleAuthStateChanged(AuthStateCallback callback)
        {
            _logger.LogInformation("{Description} {AuthState} {Reason}", "Received callback, updating AuthState", callback.AuthState, callback.Reason);

            UpdateAuthState(callback.AuthState, callback.Reason);
        }

        private void UpdateAuthState(AuthState authState, Reason reason)
        {
            lock (_syncLock)
            {
                _logger.LogInformation("{Description} {AuthState} {Reason}", "Updating auth state", authState, reason);

                AuthState = authState;

                // Handlers run synchronously while _syncLock is held, so listeners see changes in
                // the same order as the assignments.
                _authStateChanged?.Invoke(this, new ValueEventArgs<AuthStateChangedData>(new AuthStateChangedData(authState, reason)));
            }
        }

        /// <summary>
        /// It sends no SignOutCommand. Instead it asks the server for the current state and applies
        /// that, and the reason string only reaches the log while the event carries Reason.Empty.
        /// </summary>
        private async Task SignOutOnConnectionLossAsync(string reason)
        {
            _logger.LogInformation("{Description} {Action} {Reason}", "Removing auth state upon connection loss", "Requesting new auth state", reason);

            var authState = await GetNewAuthStateAsync().ConfigureAwait(false);

            UpdateAuthState(authState, Reason.Empty);
        }
    }
}
