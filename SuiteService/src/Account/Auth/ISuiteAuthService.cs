using System;
using System.Security;
using System.Threading.Tasks;
using Suite.Common.Account;
using Foundation.Common;

namespace Suite.Service.Account.Auth
{
  /// <summary>
  /// Interface for suite auth service.
  /// </summary>
  public interface ISuiteAuthService
  {
    /// <summary>
    /// Event, invoked when auth state changed.
    /// </summary>
    event EventHandler<ValueEventArgs<AuthStateChangedData>> AuthStateChanged;

    /// <summary>
    /// Gets the current authentication state for specified client.
    /// </summary>
    /// <param name="clientIdentity">Client identity.</param>
    Task<AuthState> GetAuthStateAsync(ClientIdentity clientIdentity);

    /// <summary>
    /// Gets the current authentication state.
    /// </summary>
    Task<AuthState> GetAuthStateAsync();

    /// <summary>
    /// Signs in with specified credentials.
    /// </summary>
    /// <param name="clientIdentity">Client identity.</param>
    /// <param name="email">Email address.</param>
    /// <param name="password">Password.</param>
    Task SignInAsync(ClientIdentity clientIdentity, string email, SecureString password);

    /// <summary>
    /// Signs out of account.
    /// </summary>
    /// <param name="clientIdentity">Client identity.</param>
    Task SignOutAsync(ClientIdentity clientIdentity);

    /// <summary>
    /// Confirms email by using provided code.
    /// </summary>
    /// <param name="clientIdentity">Client identity.</param>
    /// <param name="email">Email address.</param>
    /// <param name="code">Code.</param>
    Task ConfirmEmailAsync(ClientIdentity clientIdentity, string email, string code);

    /// <summary>
    /// Checks credentials for the specified client. Throws an exception in case of bad credentials.
    /// </summary>
    /// <param name="clientIdentity">Client identity.</param>
    /// <param name="email">Email address.</param>
    /// <param name="password">Password.</param>
    Task CheckCredentialsAsync(ClientIdentity clientIdentity, string email, SecureString password);
  }
}
