using System.Collections.Generic;

namespace Suite.Installer.Bootstrapper.Services.IncompatibleSoftware
{
    internal interface IIncompatibleSoftwareChecker
    {
        /// <summary>
        /// The installed products that must be removed before this product installs.
        /// </summary>
        IEnumerable<SoftwareInfo> GetInstalledIncompatibleSoftware();
    }
}
