using System;
using System.Text;

namespace Foundation.Common.Interop
{
    /// <summary>
    /// Queries of process information; each gives false when the system refuses it or has no such
    /// call.
    /// </summary>
    public static class ProcessInformation
    {
        public static bool TryQueryProcessFullImageName(ProcessHandle process, out string fullPath)
        {
            fullPath = string.Empty;
            try
            {
                // 32767 characters is the longest Win32 path, so any image name fits.
                var size = 32767;
                var builder = new StringBuilder(size);
                // size goes in as the buffer capacity and comes back as the count of characters
                // written, without the terminator.
                if (!ProcessNativeMethods.QueryFullProcessImageName(process, 0, builder, ref size))
                {
                    return false;
                }

                fullPath = builder.ToString(0, size);
                return true;
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                return false;
            }
        }

        /// <summary>
        /// times is written only on success. On false it keeps whatever it held before.
        /// </summary>
        public static bool TryQueryProcessTimes(ProcessHandle process, ref ProcessThreadTimes times)
        {
            try
            {
                if (!ProcessNativeMethods.GetProcessTimes(process, out var create, out var exit, out var kernel, out var user))
                {
                    return false;
                }

                times.Create = create;
                times.Exit = exit;
                times.Kernel = kernel;
                times.User = user;
                return true;
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                return false;
            }
        }

        public static bool TryQueryCurrentProcessMemoryCounters(ref ProcessMemoryCounters counters)
        {
            try
            {
                // The system rejects the call unless cb holds the struct size beforehand.
                counters.Prepare();
                // The current-process pseudo handle needs no closing.
                return ProcessNativeMethods.GetProcessMemoryInfo(ProcessNativeMethods.GetCurrentProcess(), ref counters, ProcessMemoryCounters.Size);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                return false;
            }
        }
    }
}
