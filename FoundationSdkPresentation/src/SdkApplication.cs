/*
 * Extends the presentation application with a dispatcher exception policy, attached at startup and
 * detached at exit, and with a startup step that runs once the main window exists.
 */
using Foundation.Sdk.Presentation.Diagnostics;

namespace Foundation.Sdk.Presentation
{
    public abstract class SdkApplication
        : PresentationApplication
    {
        protected SdkApplication(
            Threading.UIThreadSchedulerHolder mainThreadScheduler,
            Window.MainWindowHolder mainWindowHolder)
            : base(mainThreadScheduler, mainWindowHolder)
        {
        }

        protected abstract IApplicationStartup ApplicationStartup { get; }

        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            // The policy is attached before the main window and view model are created, so it
            // already covers that work.
            DispatcherExceptionPolicy.Attach(Dispatcher);
            base.OnStartup(e);
            // This runs after base.OnStartup, so the main window and its view model are already in
            // place.
            ApplicationStartup.Run();
        }

        protected override void OnExit(System.Windows.ExitEventArgs e)
        {
            DispatcherExceptionPolicy.Detach(Dispatcher);
            base.OnExit(e);
        }
    }
}
