/*
 * Immutable carrier for one auth state change: the client that changed, its new state and the
 * reason. The auth service's AuthStateChanged event delivers it to handlers.
 */
using Foundation.Common;
using Suite.Common.Account;

namespace Suite.Service.Account.Auth
{
    public sealed class AuthStateChangedData
    {
      ////////////////
      // PROPERTIES //
      ////////////////

      public ClientIdentity ClientIdentity   { get; }
      public AuthState      AuthState        { get; }
      public Reason         Reason           { get; }

      ////////////////
      // CONSTRUCTS //
      ////////////////

      public AuthStateChangedData(ClientIdentity clientIdentity, AuthState authState, Reason reason)
      {
        // Arguments are stored as given, with no null checks.
        ClientIdentity = clientIdentity;
        AuthState = authState;
        Reason = reason;
      }
    }
}
