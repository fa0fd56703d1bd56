using System.Diagnostics.CodeAnalysis;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.Window;
using Suite.Client.StartupCommands;

namespace Suite.Client.Presentation.StartupCommands
{
    /// <summary>
    /// Fallback command-line handler; it holds the window controls and UI scheduler it needs, and
    /// composition creates it.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA1812:InternalClassNeverInstantiated.Global")]
    internal sealed class DefaultCommandLineHandler :
        ICommandLineHandler
    {
        private readonly IMainWindowControls _windowControls;
        private readonly IUIThreadScheduler _dispatcherScheduler;

        public DefaultCommandLineHandler(
            IMainWindowControls windowControls,
            IUIThreadScheduler dispatcherScheduler)
        {
            // Both arguments are required; null throws here rather than on first use.
            Check.NotNull(windowControls, nameof(windowControls));
            Check.NotNull(dispatcherScheduler, nameof(dispatcherScheduler));

            _windowControls = windowControls;
            _dispatcherScheduler = dispatcherScheduler;
        }
    }
}
