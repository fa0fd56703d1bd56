/*
 * Keeps the auth state of each currently authorized client, picks one of them and publishes it,
 * with its access token, token string and premium flag, through shared value providers.
 * OnAuthStateChanged is the only path that changes the map or the published values. It runs only
 * between Initialize, which subscribes it to the auth service, and Dispose. The choice prefers a
 * premium subscription, and among equals takes the client whose entry was created latest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Auth;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Common.Time;
using Foundation.Composition;
using Suite.Common.Account;

namespace Suite.Service.Account.Auth
{
	sealed internal class ActiveAuthStateSynchronizer : IContainerScopeService, IDisposable
	{
		////////////
		// FIELDS //
		////////////

		readonly ISuiteAuthService                             _authService;
		readonly ICalendarTimeService                          _calendarTimeService;
		readonly IValueProvider<IAuthToken>                    _authTokenAccess;
		readonly IValueProvider<string>                        _unifiedApiTokenAccess;
		readonly IValueProvider<Bool>                          _iapProductAccess;
		readonly IValueProvider<AuthState>                     _authStateAccess;
		/// <summary>
		/// Holds only authorized clients. An entry's Order is the time it was first added, and it
		/// is kept while the client stays authorized.
		/// </summary>
		readonly Dictionary<ClientIdentity, SortableAuthState> _authStates;
		readonly object                                        _syncObject;

		////////////////
		// CONSTRUCTS //
		////////////////

		public ActiveAuthStateSynchronizer(ISuiteAuthService authService, ICalendarTimeService calendarTimeService, IValueProviderCatalog valueProviderCatalog)
		{
			Check.NotNull(authService, nameof(authService));
			Check.NotNull(calendarTimeService, nameof(calendarTimeService));
			Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));

			_syncObject          = new();
			_authService         = authService;
			_calendarTimeService = calendarTimeService;
			_authStateAccess     = valueProviderCatalog.Get<AuthState>(Definitions.AuthStateValue);
			_authTokenAccess     = valueProviderCatalog.Get<IAuthToken>(Definitions.AuthTokenValue);
			_unifiedApiTokenAccess = valueProviderCatalog.Get<string>(Definitions.UnifiedApiTokenValue);
			_iapProductAccess    = valueProviderCatalog.Get<Bool>(Definitions.IapProductValue);
			_authStates          = new Dictionary<ClientIdentity, SortableAuthState>();
		}

		////////////////////
		// PUBLIC METHODS //
		////////////////////

		public void Initialize()
		{
			_authService.AuthStateChanged += OnAuthStateChanged;
		}

		public void Dispose()
		{
			_authService.AuthStateChanged -= OnAuthStateChanged;
		}

		///////////////////////
		// PRIVATE:: METHODS //
		///////////////////////

		void OnAuthStateChanged(object? sender, ValueEventArgs<AuthStateChangedData> e)
		{
			var args = e.Value;

			lock (_syncObject)
			{
				if (!args.AuthState.IsAuthorized())
				{
					// Removing the entry forgets its Order, so a later re-authorization gets a
					// fresh timestamp.
					_authStates.Remove(args.ClientIdentity);
				}
				else
				{
					// Reusing the existing Order keeps a client's rank stable when only its state
					// changes, such as a subscription upgrade.
					var order = _authStates.TryGetValue(args.ClientIdentity, out var v) ? v.Order : _calendarTimeService.GetCurrent().ToUnixTimeMilliseconds();
					_authStates[args.ClientIdentity] = new SortableAuthState(order, args.AuthState);
				}

				// False sorts before true, so LastOrDefault takes the premium entry with the
				// largest Order. For example, with A at 1000 non-premium and B at 2000 premium, B
				// wins. If both are non-premium, B still wins on 2000. If A turns premium, it
				// keeps 1000 and wins.
				var lastSortableAuthState = _authStates.Values.OrderBy(x => x.AuthState.Subscription.IsPremium).ThenBy(x => x.Order).LastOrDefault();
				// When no authorized client is left, Unauthorized is published along with its
				// token and flag.
				var authState             = lastSortableAuthState is null ? AuthState.Unauthorized : lastSortableAuthState.AuthState;

				// All the values are set under the lock, so two concurrent changes cannot
				// publish a state with another state's token or flag.
				_authStateAccess.TrySetValue(authState);
				_authTokenAccess.TrySetValue(authState.AccessToken);
				// A null token publishes a null string.
				_unifiedApiTokenAccess.TrySetValue(authState.AccessToken?.ToString());
				_iapProductAccess.TrySetValue(new Bool(authState.Subscription.IsPremium));
			}
		}

		//////////////////
		// NESTED TYPES //
		//////////////////

		sealed record SortableAuthState(long Order, AuthState AuthState);
	}
}
