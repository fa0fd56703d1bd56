/*
 * Interactive application entry point that supplies the main window and main view model to the
 * InteractiveApplication base, and on startup runs the installation workflow before showing the
 * window. Both the view model and the workflow come from injected factories, the workflow being
 * created with an explicit lifetime strategy.
 */
using System;
using System.Windows;
using Foundation.Annotations;
using Foundation.Composition.Lifetimes;
using Foundation.Installer.Bootstrapper.Presentation;
using Foundation.Installer.Common.Logging;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.Window;
using Suite.Installer.Bootstrapper.Presentation.ViewModels;
using Suite.Installer.Bootstrapper.Presentation.Workflows;

namespace Suite.Installer.Bootstrapper.Presentation
{
    internal sealed class SuiteInstallerInteractiveApplication : InteractiveApplication
    {
        private readonly IFactory<IMainViewModel> _mainViewModelFactory;
        private readonly IFactory<InstallationWorkflow> _workflowFactory;

        public SuiteInstallerInteractiveApplication(UIThreadSchedulerHolder mainThreadScheduler,
            MainWindowHolder mainWindowHolder,
            IFactory<IMainViewModel> mainViewModelFactory,
            IFactory<InstallationWorkflow> workflowFactory,
            ILogger logger)
            : base(mainThreadScheduler, mainWindowHolder, logger)
        {
            Check.NotNull(mainViewModelFactory, nameof(mainViewModelFactory));
            Check.NotNull(workflowFactory, nameof(workflowFactory));

            _mainViewModelFactory = mainViewModelFactory;
            _workflowFactory = workflowFactory;
        }

        protected override Window CreateMainWindow()
        {
            return new MainWindow();
        }

        protected override IViewModel CreateMainViewModel()
        {
            return _mainViewModelFactory.Create();
        }
#pragma warning disable CC0031
        /// <summary>
        /// base.OnStartup runs first. The workflow is then awaited to completion, and
        /// ConfigureAwait(true) resumes on the UI context, so MainWindow.Show is called on the UI
        /// thread. The null-conditional skips showing if no main window exists at that point.
        /// </summary>
        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            await _workflowFactory.Create(
                new ExplicitLifetimeStrategy<InstallationWorkflow>()
            ).RunAsync().ConfigureAwait(true);

            MainWindow?.Show();
        }
#pragma warning restore
    }
}
