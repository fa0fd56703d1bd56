/*
 * At the start of apply, stores the folder of the executing assembly in the TempBundleFolder
 * engine variable. Initialize attaches the ApplyBegin handler and Dispose detaches it.
 * AvAuraDriverRebootPendingService later reads this variable to find its marker file.
 */
using System.IO;
using System.Reflection;
using Foundation.Annotations;
using Foundation.Installer.Common;
using Foundation.Composition;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Suite.Installer.Bootstrapper.Services
{
    /// <summary>
    /// Retrieves a folder from where the bundle assembly was executed.
    /// </summary>
    internal sealed class BundeLocationCatalogDetectorService : IContainerScopeService
    {
        private readonly BootstrapperApplication _bootstrapper;

        public BundeLocationCatalogDetectorService([NotNull] BootstrapperApplication bootstrapper)
        {
            Foundation.Annotations.Check.NotNull(bootstrapper, nameof(bootstrapper));

            _bootstrapper = bootstrapper;
        }

        public void Initialize()
        {
            _bootstrapper.ApplyBegin += BootstrapperApplyBegin;
        }

        public void Dispose()
        {
            _bootstrapper.ApplyBegin -= BootstrapperApplyBegin;
        }

        private void BootstrapperApplyBegin([NotNull] object sender, [NotNull] ApplyBeginEventArgs e)
        {
            string location = Assembly.GetExecutingAssembly().Location;
            // Written at every ApplyBegin, replacing any earlier value, so handlers later in the
            // same apply see this folder.
            _bootstrapper.Engine.StringVariables[BootstrapperWellKnownVariables.TempBundleFolder.BootstrapperName] =
                Path.GetDirectoryName(location);
        }
    }
}
