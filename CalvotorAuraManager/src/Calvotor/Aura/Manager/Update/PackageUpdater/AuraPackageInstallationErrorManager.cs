/*
 * Holds one settable flag that records whether a package installation failed. The installer sets
 * it to true when an install fails, and the class is exported under both interfaces it implements.
 */
using System.ComponentModel.Composition;

namespace Calvotor.Aura.Manager.Update.PackageUpdater
{
    [Export (typeof(IAuraPackageInstallationErrorProvider)),
        Export(typeof(IAuraPackageInstallationErrorManager))]
    internal class AuraPackageInstallationErrorManager : IAuraPackageInstallationErrorManager, IAuraPackageInstallationErrorProvider
    {
        public bool InstallationFailed { get; set; }
        public AuraPackageInstallationErrorManager()
        {
            
        }
    }
}
