/*
 * Keeps one authentication session per client identity in a concurrent registry and forwards
 * sign-in, email confirmation, credential checks, sign-out and state queries to that client's
 * session. Initialize creates, subscribes to and initializes a session for each client the storage
 * catalog lists. Sign-in and email confirmation create a session on demand when none is
 * registered. State queries treat a missing session as unauthorized, and credential checks treat
 * it as an error. State changes from subscribed sessions are re-raised through this service's
 * AuthStateChanged event, and disposal disposes every registered session and empties the registry.
 */
using Foundation.Auth;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Networking;
using Microsoft.Extensions.Logging;
using Nito.AsyncEx;
using Suite.Common.Account;
using Suite.Service.Settings;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading.Tasks;
using static Foundation.Annotations.Check;
using static System.Threading.Tasks.ValueTask;
using static Suite.Common.Account.AuthStateExtensions;

namespace Suite.Service.Account.Auth;
#nullable enable

/// <summary>
/// Control user authorization per client
/// Login, logout
/// </summary>
internal sealed class SuiteAuthService : ISuiteAuthService, IInitializable
{
    private readonly ILogger _logger;
    private readonly IClientScopeStorageCatalog _clientScopeStorageCatalog;
    private readonly ISuiteAuthSessionFactory _sessionFactory;

    /// <summary>
    /// At most one session per client identity; the concurrent dictionary lets calls on different
    /// threads add, look up and remove entries.
    /// </summary>
    private readonly ConcurrentDictionary<ClientIdentity, SuiteAuthSession> _authSessionRegistry;

    public SuiteAuthService(ILogger<SuiteAuthService> logger, ISuiteAuthSessionFactory sessionFactory, IClientScopeStorageCatalog clientScopeStorageCatalog)
    {
        NotNull(logger);
        NotNull(sessionFactory);
        NotNull(clientScopeStorageCatalog);

        _logger = logger;
        _sessionFactory = sessionFactory;
        _clientScopeStorageCatalog = clientScopeStorageCatalog;

        _authSessionRegistry = new ConcurrentDictionary<ClientIdentity, SuiteAuthSession>();
    }

    #region ISuiteAuthService

    public event EventHandler<ValueEventArgs<AuthStateChangedData>>? AuthStateChanged;

    public void Initialize()
    {
        _logger.LogTrace(nameof(Initialize));

        // Setup each client session
        foreach (var clientIdentity in _clientScopeStorageCatalog.AllClients)
        {
            var session = _sessionFactory.Create(clientIdentity);
            // TryAdd fails when the identity already has a session, for example a duplicate in the
            // catalog; the newly created session is then neither subscribed nor initialized.
            if (_authSessionRegistry.TryAdd(clientIdentity, session))
            {
                session.AuthStateChanged += HandleAuthStateChanged;
                // Subscribing before Initialize means any state change the session raises while
                // initializing is already relayed.
                session.Initialize();
            }
        }
    }

    public async Task SignInAsync(ClientIdentity clientIdentity, string userAlias, SecureString password)
    {
        _logger.LogTrace(nameof(SuiteAuthService), nameof(SignInAsync), "client", clientIdentity.Id);

        // The factory runs only when the client has no session yet; sessions created this way are
        // subscribed but Initialize is not called on them.
        var session = _authSessionRegistry.GetOrAdd(clientIdentity, FactoryDelegate);
        await session.SignInAsync(userAlias, password).ConfigureAwait(false);
    }

    public async Task ConfirmEmailAsync(ClientIdentity clientIdentity, string userAlias, string code)
    {
        // Registered client required, create if not
        var session = _authSessionRegistry.GetOrAdd(clientIdentity, CreateSessionForNewClient);
        await session.ConfirmEmailAsync(userAlias, code).ConfigureAwait(false);
    }

    public async Task<AuthState> GetAuthStateAsync(ClientIdentity clientIdentity)
    {
        // A client without a registered session, for example after sign-out removed it, reports
        // Unauthorized.
        AuthState result = AuthState.Unauthorized;
        if (_authSessionRegistry.TryGetValue(clientIdentity, out var session))
            result = await session.GetAuthStateAsync().ConfigureAwait(false);

        _logger.LogTrace(nameof(SuiteAuthService), nameof(GetAuthStateAsync), "client", clientIdentity.Id, "result", result);
        return result;
    }

    public async Task<AuthState> GetAuthStateAsync()
    {
        // Cannot simply combine all states, because actually we have multiple uses cases with multiple outcomes:
        // - JLPT N5 Premium: Auth state premium
        // - JLPT N4 Free: Auth state not authorized
        // - JLPT N3 Premium: Auth state premium

        var allAuthStates = new HashSet<AuthState>();
        // Sessions are queried one after another and distinct states are collected. The query
        // below keeps only authorized states and orders them by IsPremium (false before true), so
        // LastOrDefault picks a premium state when one exists. Example: {Unauthorized, free
        // authorized, premium} leaves {free, premium}, ordered free then premium, which returns
        // premium. With no authorized state, LastOrDefault yields null and Unauthorized is
        // returned.
        foreach (var session in _authSessionRegistry)
        {
            var authState = await session.Value.GetAuthStateAsync().ConfigureAwait(false);
            allAuthStates.Add(authState);
        }

        // Return an authorized option, premium preferred
        var result = allAuthStates.Where(x => x.IsAuthorized()).OrderBy(x => x.Subscription.IsPremium).LastOrDefault() ?? AuthState.Unauthorized;

        _logger.LogTrace(nameof(SuiteAuthService), nameof(GetAuthStateAsync), "result", result);
        return result;
    }

    public async Task SignOutAsync(ClientIdentity clientIdentity)
    {
        _logger.LogTrace(nameof(SuiteAuthService), nameof(SignOutAsync), "client", clientIdentity.Id);

        if (_authSessionRegistry.TryGetValue(clientIdentity, out var session))
        {
            // The session signs out before it is removed from the registry.
            await session.SignOutAsync().ConfigureAwait(false);

            // Remove client session
            if (_authSessionRegistry.TryRemove(clientIdentity, out var realSession))
            {
                // Detaching first stops events raised during disposal from being relayed.
                realSession.AuthStateChanged -= HandleAuthStateChanged;
                await realSession.DisposeAsync().ConfigureAwait(false);
            }
        }
    }

    public async Task CheckCredentialsAsync(ClientIdentity clientIdentity, string email, SecureString password)
    {
        _logger.LogTrace(nameof(SuiteAuthService), nameof(CheckCredentialsAsync), "client", clientIdentity.Id);

        // Unlike sign-in, no session is created here; a missing session throws AuthApiException.
        if (_authSessionRegistry.TryGetValue(clientIdentity, out var session))
            await session.CheckCredentialsAsync(email, new NetworkCredential(string.Empty, password).Password ?? string.Empty).ConfigureAwait(false);
        else
            throw new AuthApiException("No session available to check credentials");
    }

    #endregion

    #region EventHandler

    /// <summary>
    /// Re-raises the session's payload with this service as the sender.
    /// </summary>
    private void HandleAuthStateChanged(object? sender, ValueEventArgs<AuthStateChangedData> e)
        => AuthStateChanged?.SafeEmit(this, e.Value);

    #endregion

    #region IDisposable

    /// <summary>
    /// Sessions are disposed without detaching the handler, then the registry is cleared.
    /// </summary>
    public void Dispose()
    {
        foreach (var session in _authSessionRegistry.Values)
            session.Dispose();

        _authSessionRegistry.Clear();
    }

    public async ValueTask DisposeAsync()
    {
        foreach (var session in _authSessionRegistry.Values)
            await session.DisposeAsync().ConfigureAwait(false);

        _authSessionRegistry.Clear();
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Same as FactoryDelegate but without trace logging; used only by email confirmation.
    /// </summary>
    private SuiteAuthSession CreateSessionForNewClient(ClientIdentity clientIdentity)
    {
        var session = _sessionFactory.Create(clientIdentity);
        session.AuthStateChanged += HandleAuthStateChanged;
        return session;
    }

    private SuiteAuthSession FactoryDelegate(ClientIdentity clientIdentity)
    {
        _logger.LogTrace(nameof(SuiteAuthService), nameof(FactoryDelegate), "client", clientIdentity.Id);

        var session = _sessionFactory.Create(clientIdentity);
        session.AuthStateChanged += HandleAuthStateChanged;
        return session;
    }

    #endregion
}
