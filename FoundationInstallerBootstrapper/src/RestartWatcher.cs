/*
 * Turns a restart that a package has already started into a request for the engine to restart.
 * Initialize subscribes to the bootstrapper's package-complete event and Dispose unsubscribes, so
 * the handler only runs between those two calls.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Foundation.Installer.Bootstrapper
{
    internal sealed class RestartWatcher:
        IContainerScopeService
    {
        private readonly BootstrapperApplication _bootstrapper;

        public RestartWatcher(BootstrapperApplication bootstrapper)
        {
            _bootstrapper = Check.NotNull(bootstrapper, nameof(bootstrapper));
        }

        public void Initialize()
        {
            _bootstrapper.ExecutePackageComplete += HandleExecutePackageCompleted;
        }

        public void Dispose()
        {
            _bootstrapper.ExecutePackageComplete -= HandleExecutePackageCompleted;
        }

        private void HandleExecutePackageCompleted(object sender, ExecutePackageCompleteEventArgs e)
        {
            // Only RestartInitiated changes the result. Any other restart value leaves the result
            // the engine proposed.
            if (e.Restart == ApplyRestart.RestartInitiated)
            {
                e.Result = Result.Restart;
            }
        }
    }
}
