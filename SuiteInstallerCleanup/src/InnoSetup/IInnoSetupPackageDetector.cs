using System;
using System.Collections.Generic;

namespace Suite.Installer.Cleanup.InnoSetup
{
    /// <summary>
    /// Finds the installations of an Inno Setup product by its AppId.
    /// </summary>
    public interface IInnoSetupPackageDetector
    {
        bool TryGetPackage(Guid projectId, out IList<InnoSetupPackage> packages);
    }
}
