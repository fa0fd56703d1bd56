/*
 * Adapts the detection result to the common install-mode interface. Install mode means nothing is
 * installed yet, and major upgrade means detection found an upgrade.
 */
using Foundation.Annotations;


namespace Foundation.Installer.Bootstrapper
{
    internal sealed class InstallModeAdapter : Foundation.Installer.Common.IInstallMode
    {
        public InstallModeAdapter(IDetectResult detectResult)
        {
            Check.NotNull(detectResult, nameof(detectResult));
            _detectResult = detectResult;
        }

        public bool IsInstallMode => !_detectResult.IsInstalled;

        public bool IsMajorUpgrade => _detectResult.IsUpgradeDetected;

        readonly IDetectResult _detectResult;
    }
}
