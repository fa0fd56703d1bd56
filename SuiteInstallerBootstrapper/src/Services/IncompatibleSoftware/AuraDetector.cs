/*
 * Supplies the upgrade code and display name that the inherited bundle detection uses for this
 * bundle.
 */
using System;

namespace Suite.Installer.Bootstrapper.Services.IncompatibleSoftware
{
    internal class AuraDetector : BundleDetector
    {
        protected override Guid UpgradeCode => Suite.Identity.Defs.AuraUpgradeCode;
        protected override string DisplayName => "UltraAV";
    }
}
