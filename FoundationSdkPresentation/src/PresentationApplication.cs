/*
 * Runs a WPF application whose main window and view model come from factories that subclasses
 * supply. The constructor puts a dispatcher-backed scheduler into the shared holder and wraps the
 * resource dictionary. Startup builds the window, passes it to the window holder, binds the view
 * model and arranges cleanup when the window closes. On exit, Exited is raised with the exit code,
 * and shutdown requests are marshalled onto the dispatcher.
 */
using System;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Composition.Resources;
using Foundation.Sdk.Presentation.Resources;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.Window;
using Foundation.Sdk.Presentation.Threading;
using System.Windows;

namespace Foundation.Sdk.Presentation
{
    public abstract class PresentationApplication
        : Application, IApplication, IApplicationControls
    {
        private readonly MainWindowHolder mainWindowHolder;
        private readonly IModuleResource resources;

        protected PresentationApplication(
            UIThreadSchedulerHolder mainThreadScheduler,
            MainWindowHolder mainWindowHolder)
        {
            Check.NotNull(mainThreadScheduler, nameof(mainThreadScheduler));
            Check.NotNull(mainWindowHolder, nameof(mainWindowHolder));
            this.mainWindowHolder = mainWindowHolder;
            // The lambda defers reading Resources until the wrapped dictionary is first needed.
            resources = new PresentationModuleResource(new Lazy<ResourceDictionary>(() => Resources));
            mainThreadScheduler.Assign(new DispatcherUIThreadScheduler(Dispatcher));
        }

        public event EventHandler<ValueEventArgs<int>> Exited;

        IModuleResource IApplication.Resources
        {
            get
            {
                return resources;
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // The window is passed to the holder and given its view model before base.OnStartup
            // raises the Startup event, so handlers of that event see a window that is ready.
            MainWindow = CreateMainWindow();
            mainWindowHolder.SetMainWindow(MainWindow);
            MainWindow.DataContext = CreateMainViewModel();
            MainWindow.Closed += OnMainWindowClosed;
            base.OnStartup(e);
        }

        private void OnMainWindowClosed(object sender, EventArgs e)
        {
            var window = (System.Windows.Window)sender;
            // Cleanup runs only when the view model implements ICleanableComponent; any other view
            // model is left as it is.
            window.Closed -= OnMainWindowClosed;
            (window.DataContext as ICleanableComponent)?.Cleanup();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            Check.NotNull(e, nameof(e));
            // Exited is raised before base.OnExit and carries the application's exit code.
            Exited?.Invoke(this, new ValueEventArgs<int>(e.ApplicationExitCode));
            base.OnExit(e);
        }

        protected abstract System.Windows.Window CreateMainWindow();
        protected abstract IViewModel CreateMainViewModel();

        void IApplication.Run()
        {
            Run();
        }

        void IApplicationControls.Shutdown(int exitCode)
        {
            // Invoke blocks the caller until Shutdown has run on the dispatcher thread, so callers
            // on other threads can use this.
            Dispatcher.Invoke(() => Shutdown(exitCode));
        }
    }
}
