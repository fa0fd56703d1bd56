using System.Security.Principal;
using static Foundation.Common.Process.UserSessionNativeMethods;

namespace Foundation.Common.Process
{
    public static class ImpersonalizationHelper
    {
        /// <summary>
        /// The security identifier (S-1-5-21-...) of the user logged on at the console.
        /// </summary>
        /// <exception cref="System.ComponentModel.Win32Exception">No user is logged on, or the caller may not ask.</exception>
        public static string GetActiveUserSid()
        {
            var token = GetActiveUserToken();
            try
            {
                using var identity = new WindowsIdentity(token);
                return identity.User!.Value;
            }
            finally
            {
                CloseHandle(token);
            }
        }
    }
}
