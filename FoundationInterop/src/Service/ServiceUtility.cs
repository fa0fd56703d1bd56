using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Foundation.Annotations;

namespace Foundation.Interop.Service
{
    /// <summary>
    /// Service control manager calls the <see cref="System.ServiceProcess.ServiceController"/> does
    /// not offer.
    /// </summary>
    public static class ServiceUtility
    {
        private const int SC_STATUS_PROCESS_INFO = 0;

        /// <summary>
        /// Reads the status of the service, with its process id; false when it cannot be read.
        /// </summary>
        public static bool QueryServiceStatus(SafeHandle serviceHandle, out ServiceStatusProcess status)
        {
            Check.NotNull(serviceHandle, nameof(serviceHandle));

            status = default;
            try
            {
                return QueryServiceStatusEx(serviceHandle, SC_STATUS_PROCESS_INFO, out status, Marshal.SizeOf(typeof(ServiceStatusProcess)), out _);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                return false;
            }
        }

        /// <summary>
        /// Marks the service for deletion; it goes once it has stopped and every handle to it is closed.
        /// </summary>
        /// <exception cref="Win32Exception">The service cannot be deleted.</exception>
        public static void DeleteService(SafeHandle serviceHandle)
        {
            Check.NotNull(serviceHandle, nameof(serviceHandle));

            if (!NativeDeleteService(serviceHandle))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool QueryServiceStatusEx(SafeHandle service, int infoLevel, out ServiceStatusProcess buffer, int bufferSize, out int bytesNeeded);

        [DllImport("advapi32.dll", SetLastError = true, EntryPoint = "DeleteService")]
        private static extern bool NativeDeleteService(SafeHandle service);
    }
}
