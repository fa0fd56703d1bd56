/*
 * Hosts the WPF application on top of SdkApplication by supplying the main window, a main view
 * model built by an injected factory, and the startup object handed back to the base class. On
 * startup the base startup runs first, then the deep-link handler is registered and the first
 * command-line argument, if any, is passed to it. On exit the base exit work runs before that
 * handler is unregistered.
 */
using Foundation.Annotations;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.Window;
using Suite.Client.Presentation.ViewModels;
using Suite.Common.DeepLinkIPC;
using System.Windows;

namespace Suite.Client.Presentation.Views
{
    internal sealed class SuiteApplication
        : SdkApplication
    {
        private readonly IFactory<IMainViewModel> mainViewModelFactory;
        private readonly IApplicationStartup applicationStartup;

        public SuiteApplication(
            UIThreadSchedulerHolder mainThreadScheduler,
            MainWindowHolder mainWindowHolder,
            IFactory<IMainViewModel> mainViewModelFactory,
            IApplicationStartup applicationStartup
        )
            : base(
                mainThreadScheduler,
                mainWindowHolder
            )
        {
            this.mainViewModelFactory = Check.NotNull( mainViewModelFactory, nameof( mainViewModelFactory ) );
            this.applicationStartup = Check.NotNull( applicationStartup, nameof( applicationStartup ) );
        }

        protected override IApplicationStartup ApplicationStartup => applicationStartup;

        protected override global::System.Windows.Window CreateMainWindow()
        {
            return new MainWindow();
        }

        protected override IViewModel CreateMainViewModel()
        {
            return mainViewModelFactory.Create();
        }

        protected override void OnStartup( StartupEventArgs e )
        {
            base.OnStartup( e );

            // Registration comes after the base startup, so the base class has finished its own
            // startup work before any deep link is handled.
            DeepLinkHandler.Register();

            // Only the first argument is treated as a deep link and any further arguments are
            // ignored; with no arguments no link is handled.
            if( e.Args.Length > 0 )
            {
                DeepLinkHandler.HandleDeepLink( e.Args[0] );
            }
        }

        protected override void OnExit( ExitEventArgs e )
        {
            base.OnExit( e );

            DeepLinkHandler.Unregister();
        }
    }
}
