using Suite.Identity;
using System;

namespace Suite.Installer.Bootstrapper.Services.IncompatibleSoftware;

/// <summary>
/// Matches the bundle upgrade code from Defs.DravofenUpgradeCode.
/// </summary>
internal class DravofenDetector : BundleDetector
{
    protected override Guid UpgradeCode => Defs.DravofenUpgradeCode;

    protected override string DisplayName => "Identity Guard";
}
