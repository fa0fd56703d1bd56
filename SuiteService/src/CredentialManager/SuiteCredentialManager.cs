/*
 * Stores per-user passwords in a system data container opened as Credentials. Each user name
 * becomes a storage key through DeriveSecureString seeded with a per-container entropy value. Each
 * password is serialized, wrapped by ObjectProtector, then encrypted with DPAPI at LocalMachine
 * scope using that same entropy. The entropy is generated once and written into the container, so
 * the container must be opened before GetEntropy is first called in the constructor.
 */
using System;
using System.Security;
using Foundation.Annotations;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Reflection;
using Foundation.Common.Security;
using Foundation.Common.Serialization;
using Foundation.Sdk;
using Microsoft.Extensions.Logging;

namespace Suite.Service.CredentialManager;

internal class SuiteCredentialManager : ISuiteCredentialManagerInternal
{
    private readonly ILogger Logger;
    private readonly IDataContainer Container;
    private readonly DeriveSecureString Secure;
    /// <summary>
    /// Read or created in the constructor; Protect and Unprotect call GetEntropy again, which reads
    /// the stored copy back from the container.
    /// </summary>
    private readonly byte[] Entropy;

    public SuiteCredentialManager(ILogger<SuiteCredentialManager> logger, IDataContainerCatalog dataContainerCatalog)
    {
        Check.NotNull(logger, nameof(logger));
        Check.NotNull(dataContainerCatalog, nameof(dataContainerCatalog));

        Logger = logger;
        Container = dataContainerCatalog.SystemDataContainer.Open(@"Credentials");
        Entropy = GetEntropy();
        Secure = new DeriveSecureString(Entropy, 16);
    }

    public void Dispose()
    {
        Container.Dispose();
    }

    public void SaveCredential(string userName, SecureString password)
    {
        string derivedUserName = Secure.DeriveString(userName);
        Container.Write(derivedUserName, Protect(password));
    }

    public SecureString GetCredential(string userName)
    {
        string derivedUserName = Secure.DeriveString(userName);
        // A null read is turned into FileNotFoundException instead of being returned.
        return Unprotect(Container.Read<byte[]>(derivedUserName) ?? throw new System.IO.FileNotFoundException());
    }

    public void DeleteCredential(string userName)
    {
        string derivedUserName = Secure.DeriveString(userName);
        // Writes null under the derived key, so a later GetCredential whose read yields null ends
        // in FileNotFoundException.
        Container.Write(derivedUserName, null);
    }

    private byte[] Protect(SecureString secureString)
    {
        using SecureStringSerializer serializer = new SecureStringSerializer(secureString);

        return System.Security.Cryptography.ProtectedData.Protect(ObjectProtector.ProtectBytes(serializer.Serialize()), GetEntropy(),
            System.Security.Cryptography.DataProtectionScope.LocalMachine);
    }

    private SecureString Unprotect(byte[] data)
    {
        using IDisposable _ = ObjectProtector.ExposeBytes(System.Security.Cryptography.ProtectedData.Unprotect(data, GetEntropy(), System.Security.Cryptography.DataProtectionScope.LocalMachine), out byte[] exposedBytes);

        return SecureStringSerializer.Deserialize(exposedBytes);
    }

    private byte[] GetEntropy()
    {
        // The entropy sits in the same container as the credentials; once it has been written,
        // this read succeeds and the stored bytes are returned.
        if (Container.TryRead(string.Empty, TypeCache.ByteArray, out object? rawData))
        {
            return (byte[])rawData;
        }

        using System.Security.Cryptography.DeriveBytes deriveBytes = ObjectProtector.CreateDeriveBytes(@"4953FE3531714B2c9772B566C0443893",
            BitConverter.GetBytes(System.Diagnostics.Stopwatch.GetTimestamp()), 16);

        // The 16 bytes come from a fixed password with the current Stopwatch timestamp as the
        // salt, so the value depends on when it was first created.
        byte[] result = deriveBytes.GetBytes(16);

        Container.Write(string.Empty, result);

        return result;
    }
}
