using System.Collections.Generic;
using System.Threading.Tasks;
using Foundation.Installer.Common.SystemInfo.SecurityCenter;

namespace Suite.Installer.Bootstrapper.Presentation
{
    internal interface IAnotherAntivirusInstalledChecker
    {
        /// <summary>
        /// The other antivirus products registered on this machine.
        /// </summary>
        Task<IReadOnlyCollection<AntivirusProduct>> GetInstalledAntivirusProducts();
    }
}
