/*
 * Publishes to the engine whether the package that is starting is being skipped, by keeping a
 * bootstrapper string variable in step with each package's execute-begin event.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Installer.Common;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Suite.Installer.Bootstrapper.Services
{
    internal sealed class PackageRollbackDetectorService : IContainerScopeService
    {
        private readonly BootstrapperApplication _bootstrapper;

        public PackageRollbackDetectorService(
            BootstrapperApplication bootstrapper)
        {
            Check.NotNull(bootstrapper, nameof(bootstrapper));

            _bootstrapper = bootstrapper;
        }

        public void Initialize()
        {
            // Paired with the unsubscribe in Dispose, so the handler stops writing once the scope
            // ends.
            _bootstrapper.ExecutePackageBegin += BootstrapperExecutePackageBegin;
        }

        public void Dispose()
        {
            _bootstrapper.ExecutePackageBegin -= BootstrapperExecutePackageBegin;
        }

        private void BootstrapperExecutePackageBegin(object sender, ExecutePackageBeginEventArgs e)
        {
            // Rewritten for each package, so the variable reflects only the latest one: "1" when
            // ShouldExecute is false, empty otherwise.
            _bootstrapper.Engine.StringVariables[BootstrapperWellKnownVariables.RollBack.BootstrapperName] =
                e.ShouldExecute ? string.Empty : "1";
        }
    }
}
