/*
 * Opens a driver file and passes its handle to InstallELAMCertificateInfo, turning a false result
 * into an OperationFailedException that wraps the last Win32 error.
 */
using System.ComponentModel;
using System.IO;

namespace Calvotor.Sdk.Setup.Actions.Interop
{
    public static class ProtectedServiceUtility
    {
        public static void InstallELAMCertificate(string driverPath)
        {
            // The using declaration keeps the file open for reading, shared with other readers,
            // until the method returns, which is after the native call.
            using var handle = File.Open(driverPath, FileMode.Open, FileAccess.Read, FileShare.Read);
            if(!NativeMethods.InstallELAMCertificateInfo(handle.SafeFileHandle))
            {
                throw new OperationFailedException(
                    string.Format(
                        "Failed to install ELAM certificate from '{0}'.",
                        driverPath),
                    new Win32Exception());
            }
        }
    }
}
