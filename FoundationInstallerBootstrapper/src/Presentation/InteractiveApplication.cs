/*
 * Base WPF application that logs unhandled exceptions raised on the dispatcher thread from startup
 * until exit.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using Foundation.Annotations;
using Foundation.Installer.Common.Logging;
using Foundation.Sdk.Presentation;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.Window;

namespace Foundation.Installer.Bootstrapper.Presentation
{
    public abstract class InteractiveApplication : PresentationApplication
    {
        private readonly ILogger _logger;

#region ctor

        protected InteractiveApplication(
            UIThreadSchedulerHolder mainThreadScheduler, MainWindowHolder mainWindowHolder, ILogger logger)
            : base(mainThreadScheduler, mainWindowHolder)
        {
            Check.NotNull(logger, nameof(logger));
            _logger = logger;
        }

#endregion // ctor

#region Methods

        protected override void OnStartup(StartupEventArgs e)
        {
            // Subscribing before base startup also catches exceptions raised while the base class
            // starts.
            DispatcherUnhandledException += OnDispatcherUnhandledException;
            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            // Unsubscribing after base exit keeps exceptions thrown during the base shutdown
            // logged.
            DispatcherUnhandledException -= OnDispatcherUnhandledException;
        }

#endregion // Methods

#region Event handlers

        private void OnDispatcherUnhandledException(
            object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Without a debugger the exception is marked handled so the application keeps running;
            // with one attached it stays unhandled and can break into the debugger. It is logged
            // in both cases.
            if (!Debugger.IsAttached)
            {
                e.Handled = true;
            }
            _logger.Log(e.Exception.ToString());
        }

#endregion // Event handlers
    }
}
