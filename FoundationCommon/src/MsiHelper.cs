using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Foundation.Common.Interop;

namespace Foundation.Common
{
    /// <summary>
    /// Windows Installer helpers: the installer service's busy state, product versions and the
    /// packed GUID form the installer keeps in the registry.
    /// </summary>
    public static class MsiHelper
    {
        /// <summary>
        /// The mutex the installer service holds while it runs an installation.
        /// </summary>
        private const string InstallerExecuteMutexName = @"Global\_MSIExecute";

        private const int ERROR_MORE_DATA = 234;

        /// <summary>
        /// Waits up to <paramref name="timeout"/> for no installation to run; true when none runs.
        /// </summary>
        public static bool GetInstallerServiceFree(TimeSpan timeout)
        {
            Mutex mutex;
            try
            {
                mutex = Mutex.OpenExisting(InstallerExecuteMutexName);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                // The mutex exists, so an installation runs, but it cannot be waited on.
                return false;
            }

            using (mutex)
            {
                try
                {
                    if (!mutex.WaitOne(timeout))
                    {
                        return false;
                    }
                }
                catch (AbandonedMutexException)
                {
                }

                mutex.ReleaseMutex();
                return true;
            }
        }

        /// <summary>
        /// The installed version of a product, by its product code in braces.
        /// </summary>
        /// <exception cref="Win32ErrorException">The installer does not know the product or its version.</exception>
        public static Version GetVersion(string productCode)
        {
            var length = 64;
            var buffer = new StringBuilder(length);
            var error = MsiGetProductInfo(productCode, "VersionString", buffer, ref length);
            if (error == ERROR_MORE_DATA)
            {
                length++;
                buffer = new StringBuilder(length);
                error = MsiGetProductInfo(productCode, "VersionString", buffer, ref length);
            }

            if (error != 0)
            {
                throw new Win32ErrorException(error);
            }

            return Version.Parse(buffer.ToString());
        }

        /// <summary>
        /// Converts between a GUID and its packed form, in which the installer names its registry
        /// keys: the first three groups reversed, every byte of the rest with its two hex digits
        /// swapped. Converting twice gives the GUID back.
        /// </summary>
        public static Guid RevertGuid(Guid guid)
        {
            var text = guid.ToString("N");
            var result = new StringBuilder(32);
            result.Append(Reverse(text.Substring(0, 8)));
            result.Append(Reverse(text.Substring(8, 4)));
            result.Append(Reverse(text.Substring(12, 4)));
            for (var i = 16; i < 32; i += 2)
            {
                result.Append(text[i + 1]).Append(text[i]);
            }

            return Guid.ParseExact(result.ToString(), "N");
        }

        private static string Reverse(string text)
        {
            var chars = text.ToCharArray();
            Array.Reverse(chars);
            return new string(chars);
        }

        [DllImport("msi.dll", CharSet = CharSet.Unicode, EntryPoint = "MsiGetProductInfoW")]
        private static extern int MsiGetProductInfo(string product, string property, StringBuilder value, ref int length);
    }
}
