using System.IO;
using Foundation.Annotations;
using Foundation.Installer.Common.Logging;

namespace Foundation.Installer.Common
{
    public static class RebootRequiredHelper
    {
        /// <summary>
        /// A package that needs a restart leaves a file named after the RebootRequired variable in
        /// the bundle's temporary folder.
        /// </summary>
        public static bool GetIsRebootRequired(ILogger logger, string bootstrapperDirectory)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotEmpty(bootstrapperDirectory, nameof(bootstrapperDirectory));

            var markerPath = Path.Combine(bootstrapperDirectory, BootstrapperWellKnownVariables.RebootRequired.MsiName);
            var isRebootRequired = File.Exists(markerPath);
            logger.Log("Reboot required marker '{0}': {1}", markerPath, isRebootRequired);

            return isRebootRequired;
        }
    }
}
