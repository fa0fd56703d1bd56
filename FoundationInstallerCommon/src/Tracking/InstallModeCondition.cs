using Foundation.Annotations;

namespace Foundation.Installer.Common.Tracking
{
    /// <summary>
    /// Holds while the product is being installed fresh, read on every check.
    /// </summary>
    public sealed class InstallModeCondition : ICondition
    {
        private readonly IInstallMode _installMode;

        public InstallModeCondition(IInstallMode installMode)
        {
            _installMode = Check.NotNull(installMode, nameof(installMode));
        }

        public bool Condition => _installMode.IsInstallMode;
    }
}
