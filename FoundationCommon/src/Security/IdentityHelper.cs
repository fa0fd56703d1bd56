using System.Security.Principal;

namespace Foundation.Common.Security
{
    public static class IdentityHelper
    {
        /// <summary>
        /// True when the current process runs with administrator rights.
        /// </summary>
        public static bool IsElevated
        {
            get
            {
                using var identity = WindowsIdentity.GetCurrent();
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }
    }
}
