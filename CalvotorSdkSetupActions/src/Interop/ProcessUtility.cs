/*
 * Finds the parent of a process and the Windows account a process runs under. The no-argument and
 * id overloads open a Process only to get its handle, then pass that handle to the handle
 * overload. That overload asks NtQueryInformationProcess for basic information and opens the
 * parent by the id it reports. GetProcessWindowsIdentity opens the process token for query and
 * builds a WindowsIdentity from it.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Calvotor.Sdk.Setup.Actions.Interop
{
    using Process = System.Diagnostics.Process;

    public static class ProcessUtility
    {
        /// <summary>
        /// Gets the parent process.
        /// </summary>
        public static Process GetParentProcess()
        {
            // The Process wrapper is disposed once the parent is found. The returned parent
            // Process is a separate object that the caller must dispose.
            using (var currentProcessInfo = Process.GetCurrentProcess())
            {
                return GetParentProcess(currentProcessInfo.Handle);
            }
        }

        /// <summary>
        /// Gets the parent process.
        /// </summary>
        /// <param name="id">The process id.</param>
        public static Process GetParentProcess(int id)
        {
            using (var currentProcessInfo = Process.GetProcessById(id))
            {
                return GetParentProcess(currentProcessInfo.Handle);
            }
        }

        /// <summary>
        /// Gets the parent process.
        /// </summary>
        /// <param name="handle">The process Handle.</param>
        public static Process GetParentProcess(IntPtr handle)
        {
            var pbi = new NativeMethods.ProcessInformation();

            var processInformationLength = Marshal.SizeOf<NativeMethods.ProcessInformation>(pbi);
            // Any non-zero status from NtQueryInformationProcess is raised as a Win32Exception
            // carrying that status, and zero means success.
            var status = NativeMethods.NtQueryInformationProcess(handle, NativeMethods.QUERY_INFORMATION_CLASS.ProcessBasicInformation, ref pbi, processInformationLength, out var returnLength);
            if (status != 0)
                throw new Win32Exception(status);

            // If the parent has already exited, GetProcessById throws ArgumentException instead of
            // returning null.
            return Process.GetProcessById(pbi.InheritedFromUniqueProcessId.ToInt32());
        }

        /// <summary>
        /// Gets the Process Account
        /// </summary>
        public static WindowsIdentity GetProcessWindowsIdentity(Process process)
        {
            if (process == null)
                throw new ArgumentNullException(nameof(process));

            // Only TOKEN_QUERY access is requested. If OpenProcessToken fails, the last Win32
            // error is thrown below.
            if (NativeMethods.OpenProcessToken(process.Handle, (uint)NativeMethods.TokenAccess.TOKEN_QUERY, out var hToken))
            {
                try
                {
                    return new (hToken);
                }
                finally
                {
                    // The token handle is closed whether or not building the identity throws.
                    NativeMethods.CloseHandle(hToken);
                }
            }

            throw new Win32Exception(Marshal.GetLastWin32Error());
        }
    }
}
