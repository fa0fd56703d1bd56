using System.Security;

namespace Suite.Service.CredentialManager
{
    /// <summary>
    /// Provides access to the user credentials in a safe manner.
    /// </summary>
    public interface ISuiteCredentialManager
    {
        /// <summary>
        /// Gets credential from the Windows Credential Store.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <returns>Credential if it exists, otherwise throws <see cref="System.InvalidOperationException"/>.</returns>
        SecureString GetCredential(string userName);
    }
}
