using System.Runtime.InteropServices.ComTypes;

namespace Foundation.Installer.Bootstrapper.Interop
{
    /// <summary>
    /// These values mirror the native WinVerifyTrust fields, so members must keep their exact
    /// numbers and uint width.
    /// </summary>
    internal enum WinTrustDataRevocationChecks : uint
    {
        None = 0x00000000,
        WholeChain = 0x00000001
    }

    /// <summary>
    /// Values are passed to native code as they are. Do not renumber them.
    /// </summary>
    internal enum WinTrustDataStateAction : uint
    {
        Ignore = 0x00000000,
        Verify = 0x00000001,
        Close = 0x00000002,
        AutoCache = 0x00000003,
        AutoCacheFlush = 0x00000004
    }

    internal enum WinTrustDataUIChoice : uint
    {
        All = 1,
        None = 2,
        NoBad = 3,
        NoGood = 4
    }

    /// <summary>
    /// Starts at 1, and the members after it count up from there: Catalog is 2 and Certificate is
    /// 5.
    /// </summary>
    internal enum WinTrustDataChoice : uint
    {
        File = 1,
        Catalog,
        Blob,
        Signer,
        Certificate
    }

    internal enum WinTrustDataUIContext : uint
    {        
        Execute = 0,
        Install = 1
    }

    /// <summary>
    /// The type is uint because codes such as 0x800B0001 exceed int.MaxValue (0x7FFFFFFF).
    /// </summary>
    internal enum WinVerifyTrustResult : uint
    {
        Success = 0,
        ProviderUnknown = 0x800B0001,           // Trust provider is not recognized on this system
        ActionUnknown = 0x800B0002,             // Trust provider does not support the specified action
        SubjectFormUnknown = 0x800B0003,        // Trust provider does not support the form specified for the subject
        SubjectNotTrusted = 0x800B0004,         // Subject failed the specified verification action
        FileNotSigned = 0x800B0100,             // TRUST_E_NOSIGNATURE - File was not signed
        SubjectExplicitlyDistrusted = 0x800B0111, // Signer's certificate is in the Untrusted Publishers store
        SignatureOrFileCorrupt = 0x80096010,    // TRUST_E_BAD_DIGEST - file was probably corrupt
        SubjectCertExpired = 0x800B0101,        // A required certificate is not within its validity period
        SubjectCertificateRevoked = 0x800B010C, // Subject's certificate was revoked
        UntrustedRoot = 0x800B0109              // A certification chain processed correctly but terminated in a root certificate that is not trusted by the trust provider.

    }
}
