using Foundation.Installer.Common;
using Foundation.Installer.Common.Logging;
using Foundation.Annotations;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Foundation.Installer.Bootstrapper.Services
{
    /// <summary>
    /// Service to determine whether reboot is required.
    /// </summary>
    public sealed class RebootRequiredService : IRebootRequiredService
    {
        private readonly ILogger _logger;
        private readonly BootstrapperApplication _bootstrapper;

        /// <summary>
        /// Initializes a new instance of the <see cref="RebootRequiredService"/> class.
        /// </summary>
        /// <param name="logger">Logger.</param>
        /// <param name="bootstrapper">Bootstrapper application.</param>
        public RebootRequiredService(ILogger logger, BootstrapperApplication bootstrapper)
        {
            logger.NotNull("logger");
            _logger = logger;
            _bootstrapper = bootstrapper;
        }

        /// <summary>
        /// Determines whether a reboot is required by Detect or Changed events.
        /// </summary>
        /// <returns><c>true</c> if reboot is required; otherwise, <c>false</c>.</returns>
        public bool GetIsRebootRequired()
        {
            // Returns false when the temp bundle folder variable is absent, so no reboot is
            // reported without it.
            if (_bootstrapper.TryGetStringVariable(BootstrapperWellKnownVariables.TempBundleFolder.BootstrapperName, out string bootstrapperDirectory))
            {
                bootstrapperDirectory.NotNull(nameof(bootstrapperDirectory));
                return RebootRequiredHelper.GetIsRebootRequired(_logger, bootstrapperDirectory);
            }

            return false;
        }
    }
}
