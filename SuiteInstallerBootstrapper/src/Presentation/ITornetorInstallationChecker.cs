using System.Collections.Generic;
using System.Threading.Tasks;
using Foundation.Installer.Common.SystemInfo.SecurityCenter;

namespace Suite.Installer.Bootstrapper.Presentation
{
    internal interface ITornetorInstallationChecker
    {
        /// <summary>
        /// The previous product's entries among the registered antivirus products.
        /// </summary>
        Task<IReadOnlyCollection<AntivirusProduct>> GetInstalledAntivirusProducts();
    }
}
