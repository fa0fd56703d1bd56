/*
 * Reboots the machine through ShutdownHelper and returns its result unchanged. IsRebooting is set
 * first, so it reads true even if the reboot call fails.
 */
using System.Runtime.CompilerServices;
using Foundation.Annotations;
using Foundation.Common.Power;
using Foundation.Installer;


namespace Foundation.Installer.Bootstrapper
{
    internal class RebootService : IRebootService
    {
        public bool IsRebooting { get; private set; }

        public int Reboot(bool force)
        {
            this.IsRebooting = true;

            return ShutdownHelper.Reboot(force);
        }
    }
}
