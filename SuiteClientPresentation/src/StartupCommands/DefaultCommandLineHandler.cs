/*
 * Handles command lines given to the program. When one comes from a second launch, the existing
 * main window is shown and activated through the UI scheduler. Any other source is ignored. The
 * raw arguments are never read, and every call returns an already completed task.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Sdk;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.Window;
using Suite.Client.StartupCommands;

namespace Suite.Client.Presentation.StartupCommands
{
    [SuppressMessage("Microsoft.Usage", "CA1812:InternalClassNeverInstantiated.Global")]
    internal sealed class DefaultCommandLineHandler :
        ICommandLineHandler
    {
        private readonly IMainWindowControls _windowControls;
        /// <summary>
        /// Window calls go through this scheduler instead of being made directly on the thread that
        /// calls Handle.
        /// </summary>
        private readonly IUIThreadScheduler _dispatcherScheduler;

        public DefaultCommandLineHandler(
            IMainWindowControls windowControls,
            IUIThreadScheduler dispatcherScheduler)
        {
            Check.NotNull(windowControls, nameof(windowControls));
            Check.NotNull(dispatcherScheduler, nameof(dispatcherScheduler));

            _windowControls = windowControls;
            _dispatcherScheduler = dispatcherScheduler;
        }

        /// <summary>
        /// A second start of the program brings the running one's window to the front; the
        /// startup command line needs nothing from this handler.
        /// </summary>
        public Task Handle(CommandLineSource source, RawCommandLine commandLine)
        {
            if (source == CommandLineSource.SecondInstance)
            {
                // Passes the ShowAndActivate method group to the scheduler, so the window call
                // itself runs wherever the scheduler invokes it.
                _dispatcherScheduler.Invoke(_windowControls.ShowAndActivate);
            }

            // Nothing here is asynchronous, so a completed task is returned for every source,
            // handled or not.
            return Task.CompletedTask;
        }
    }
}
