using System;

namespace Foundation.Installer.Bootstrapper.Interop
{
  /// <summary>
  /// Checks Authenticode signatures embedded in files through WinVerifyTrust.
  /// </summary>
  internal static class WinTrust
  {
    // The WINTRUST_ACTION_GENERIC_VERIFY_V2 action verifies that the entire certificate chain is valid and includes a valid 
    // certificate for one of the following: a trusted publisher, a trusted authority, or a certificate that was specifically 
    // trusted by the end user. The end-entity certificate is examined for Lifetime Signing EKU, Basic Constraints extension 
    // and qualified Valid Usage Statement, if those extensions exist in the certificate.
    private const string WINTRUST_ACTION_GENERIC_VERIFY_V2 = "{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}";
    /// <summary>
    /// Passing -1 as the window handle means no interactive UI is shown during verification.
    /// </summary>
    private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

    public static bool VerifyEmbeddedSignature(string fileName) => VerifyEmbeddedSignature(fileName, out _);

    /// <summary>
    /// Returns true only on Success. Any other value, including an unsigned or untrusted file,
    /// yields false, and the exact code is returned in result.
    /// </summary>
    public static bool VerifyEmbeddedSignature(string fileName, out WinVerifyTrustResult result)
    {
      var guidAction = new Guid(WINTRUST_ACTION_GENERIC_VERIFY_V2);
      // Both native structures are disposed after the call, in reverse order, so the file info
      // outlives the data that refers to it.
      using (var fileInfo = new WinTrustFileInfo(fileName))
      using (var winTrustData = new WinTrustData(fileInfo))
      {
        result = UnsafeNativeMethods.WinVerifyTrust(INVALID_HANDLE_VALUE, guidAction, winTrustData);

        return result == WinVerifyTrustResult.Success;
      }
    }
  }
}
