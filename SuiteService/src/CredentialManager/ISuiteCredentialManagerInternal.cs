/*
 * Adds saving and deleting credentials by user name to the public interface, which only reads
 * them.
 */
using System.Security;

namespace Suite.Service.CredentialManager
{
    internal interface ISuiteCredentialManagerInternal : ISuiteCredentialManager
    {
        void SaveCredential(string userName, SecureString password);
        void DeleteCredential(string userName);
    }
}
