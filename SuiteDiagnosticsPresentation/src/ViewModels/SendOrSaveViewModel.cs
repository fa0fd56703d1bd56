/*
 * View model behind a page that sends a diagnostics report or saves one as a zip file. Sending
 * asks the user for a description, temporarily registers a description gatherer as a file-gatherer
 * plugin, collects the report through the diagnostics service, sends it, and shows the returned
 * hash. Saving asks for a target path through a system save dialog, collects the report and writes
 * it to that path. While either operation runs, a shutdown approver is registered that asks the
 * user before the application quits. Both commands' busy state is bound so that the back command
 * is disabled until neither is running. Failures are logged and shown in an error dialog.
 */
using Foundation.Annotations;
using Foundation.Composition.Extensibility;
using Foundation.Composition.Lifetimes;
using Foundation.Diagnostics;
using Foundation.Diagnostics.AppDiagnostics;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation;
using Foundation.Sdk.Presentation.Dialogs;
using Foundation.Sdk.Presentation.Shutdown;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using Microsoft.Extensions.Logging;
using Suite.Diagnostics.Gatherers;
using Suite.Diagnostics.Presentation.ViewModels.Dialogs;
using Suite.Diagnostics.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Foundation.Common;

namespace Suite.Diagnostics.Presentation.ViewModels
{
    internal sealed class SendOrSaveViewModel : ViewModel, ISendOrSaveViewModel
    {
        private readonly ILogger logger;
        private readonly IUIThreadScheduler mainThreadScheduler;
        private readonly RelayCommand backCommand;
        private readonly IFactory<IDescriptionDialogViewModel> descriptionDialogFactory;
        private readonly IFactory<IDescriptionGatherer> descriptionGathererFactory;
        private readonly IAuraDiagnosticsService diagnosticsService;
        private readonly IDialogService dialogService;
        private readonly IFactory<IErrorDialogViewModel> errorDialogFactory;
        private readonly IPluginRegister<IFilesGatherer> fileGathererPlugin;
        private readonly IFactory<IInfoDialogViewModel> infoDialogFactory;
        private readonly INavigationService navigationService;
        private readonly IFactory<IReportSaveSuccessDialogViewModel> reportSaveSuccessDialogFactory;
        private readonly IFactory<IReportSendSuccessDialogViewModel> reportSendSuccessDialogFactory;
        private readonly RelayCommand sendReportCommand;
        private readonly RelayCommand saveReportCommand;
        private readonly ISystemDialogFactory systemDialogFactory;
        /// <summary>
        /// Plugin register through which ProvideShutdownApprover hooks each running operation into
        /// application shutdown.
        /// </summary>
        private readonly IPluginRegister<IApplicationShutdownApprover> applicationShutdownApproverPlugin;
        /// <summary>
        /// Read by the nested ShutdownApprover to build its confirmation dialog.
        /// </summary>
        private readonly IFactory<IShutdownDialogViewModel> closeConfirmationDialogFactory;
        private readonly ICommand learnMoreCommand;
        private readonly bool showLearnMore;

        public SendOrSaveViewModel(ILogger<SendOrSaveViewModel> logger,
                                   INavigationService navigationService,
                                   IDialogService dialogService,
                                   IRunOptions runOptions,
                                   ISystemDialogFactory systemDialogFactory,
                                   IAuraDiagnosticsService diagnosticsService,
                                   IPluginRegister<IFilesGatherer> fileGathererPlugin,
                                   IFactory<IDescriptionGatherer> descriptionGathererFactory,
                                   IFactory<IReportSendSuccessDialogViewModel> reportSendSuccessDialogFactory,
                                   IFactory<IReportSaveSuccessDialogViewModel> reportSaveSuccessDialogFactory,
                                   IFactory<IErrorDialogViewModel> errorDialogFactory,
                                   IFactory<IDescriptionDialogViewModel> descriptionDialogFactory,
                                   IFactory<IInfoDialogViewModel> infoDialogFactory,
                                   IUIThreadScheduler mainThreadScheduler,
                                   IPluginRegister<IApplicationShutdownApprover> applicationShutdownApproverPlugin,
                                   IFactory<IShutdownDialogViewModel> closeConfirmationDialogFactory)
        {
            this.logger = Check.NotNull(logger, nameof(logger));
            this.mainThreadScheduler = Check.NotNull(mainThreadScheduler, nameof(mainThreadScheduler));
            this.navigationService = Check.NotNull(navigationService, nameof(navigationService));
            this.dialogService = Check.NotNull(dialogService, nameof(dialogService));
            this.systemDialogFactory = Check.NotNull(systemDialogFactory, nameof(systemDialogFactory));
            this.diagnosticsService = Check.NotNull(diagnosticsService, nameof(diagnosticsService));
            this.fileGathererPlugin = Check.NotNull(fileGathererPlugin, nameof(fileGathererPlugin));
            this.descriptionGathererFactory = Check.NotNull(descriptionGathererFactory, nameof(descriptionGathererFactory));
            this.reportSendSuccessDialogFactory = Check.NotNull(reportSendSuccessDialogFactory, nameof(reportSendSuccessDialogFactory));
            this.reportSaveSuccessDialogFactory = Check.NotNull(reportSaveSuccessDialogFactory, nameof(reportSaveSuccessDialogFactory));
            this.errorDialogFactory = Check.NotNull(errorDialogFactory, nameof(errorDialogFactory));
            this.descriptionDialogFactory = Check.NotNull(descriptionDialogFactory, nameof(descriptionDialogFactory));
            this.infoDialogFactory = Check.NotNull(infoDialogFactory, nameof(infoDialogFactory));
            this.applicationShutdownApproverPlugin = Check.NotNull(applicationShutdownApproverPlugin, nameof(applicationShutdownApproverPlugin));
            this.closeConfirmationDialogFactory = Check.NotNull(closeConfirmationDialogFactory, nameof(closeConfirmationDialogFactory));

            sendReportCommand = new RelayCommand(SendReportAsync);
            saveReportCommand = new RelayCommand(SaveReportAsync);
            backCommand = new RelayCommand(Back, CanNavigateBack);
            learnMoreCommand = new RelayCommand(LearnMore);
            // The learn-more link is offered only when the run is not in full mode.
            showLearnMore = !runOptions.FullMode;
        }

        public ICommand SendReportCommand => sendReportCommand;

        public ICommand SaveReportCommand => saveReportCommand;

        public ICommand BackCommand => backCommand;

        public ICommand LearnMoreCommand => learnMoreCommand;

        public bool ShowLearnMore => showLearnMore;

        /// <summary>
        /// Each binding calls its handler whenever a command's IsBusy changes. This is what makes
        /// BackCommand re-run CanNavigateBack when an operation starts or finishes.
        /// </summary>
        protected override IEnumerable<IDisposable> ProvideSubscriptions()
        {
            yield return Bind(() => sendReportCommand.IsBusy, SendCommandIsBusyChanged);
            yield return Bind(() => saveReportCommand.IsBusy, SaveCommandIsBusyChanged);
        }

        private void LearnMore(object parameter)
        {
            var viewModel = infoDialogFactory.Create();

            dialogService.ShowDialog(viewModel);
        }

        /// <summary>
        /// Back is allowed only while neither the send nor the save command is busy, so the page
        /// cannot be left mid-operation.
        /// </summary>
        private bool CanNavigateBack() => !sendReportCommand.IsBusy && !saveReportCommand.IsBusy;

        private void Back(object parameter)
        {
            navigationService.NavigateBack();
        }

        /// <summary>
        /// The returned handle wraps both the approver and its plugin registration. One using
        /// statement therefore covers unregistering the approver and closing any confirmation
        /// dialog it opened.
        /// </summary>
        private IDisposable ProvideShutdownApprover(string message)
        {
            var shutdownApprover = new ShutdownApprover(this, message);
            var registration = applicationShutdownApproverPlugin.Register(shutdownApprover);
            return Disposable.Create(shutdownApprover, registration);
        }

        /// <summary>
        /// The try block covers the whole flow, from the description dialog to the success dialog.
        /// Any exception at any step ends in the same error dialog.
        /// </summary>
        private async Task SendReportAsync(object parameter)
        {
            try
            {
                var viewModel = descriptionDialogFactory.Create();
                bool dialogAccepted = dialogService.ShowDialog(viewModel);

                // Cancelling the description dialog ends the command before any shutdown approver
                // or gatherer is registered.
                if (!dialogAccepted)
                    return;

                using IDisposable registration = ProvideShutdownApprover("Feedback is in progress. Are you sure you want to quit?");

                // A new transient gatherer is made for each send. It carries this report's
                // description into the collection.
                var gatherer = descriptionGathererFactory.CreateTransient();
                gatherer.Description = viewModel.Description;
                using IDisposable filesProvider = fileGathererPlugin.Register(gatherer);

                // CollectAsync runs while the gatherer registration above is still alive. Both
                // usings end only when the method returns.
                var report = await diagnosticsService.CollectAsync().ConfigureAwait(false);
                // The description is passed here as well as through the gatherer. The returned
                // value is what the success dialog shows as the report hash.
                var sendHash = await diagnosticsService.SendUserReport(viewModel.Description, report).ConfigureAwait(false);

                var reportSentDialogViewModel = reportSendSuccessDialogFactory.Create();
                reportSentDialogViewModel.Hash = sendHash;
                dialogService.ShowDialog(reportSentDialogViewModel);
            }
            catch (Exception ex)
            {
                // Reached for failures in collecting, sending or any dialog step. The user sees
                // only a generic message, and the exception goes to the log.
                logger.LogError(ex, "Error during sending report");

                var errorDialogViewModel = errorDialogFactory.Create();
                errorDialogViewModel.Text = "No user report is generated";
                dialogService.ShowDialog(errorDialogViewModel);
            }
        }

        /// <summary>
        /// The CanExecute refresh is dispatched through the UI-thread scheduler, whatever thread
        /// raised the busy change.
        /// </summary>
        private void SendCommandIsBusyChanged() => mainThreadScheduler.Invoke(() => backCommand.UpdateCanExecute());

        private async Task SaveReportAsync(object parameter)
        {
            // Default suggestion is AuraUserReport.zip on the user's desktop. It is split into
            // directory, file name and extension for the save dialog's arguments.
            var filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "AuraUserReport.zip");
            var saveFileDialog = systemDialogFactory.CreateSaveFile(
                "Save user report",
                Path.GetDirectoryName(filePath),
                Path.GetFileName(filePath),
                Path.GetExtension(filePath),
                FileDialogFilter.Add("Archives", "*.zip").Result);

            // A cancelled save dialog returns before any shutdown approver is registered or any
            // report is collected.
            if (!saveFileDialog.ShowDialog())
                return;

            using IDisposable registration = ProvideShutdownApprover("Report creation is in progress. Are you sure you want to cancel creation?");

            try
            {
                // The user's chosen path replaces the desktop default and is the one shown in the
                // success dialog.
                filePath = saveFileDialog.SelectedPath;
                var report = await diagnosticsService.CollectAsync().ConfigureAwait(false);
                await diagnosticsService.SaveAsync(filePath, report).ConfigureAwait(false);
                var viewModel = reportSaveSuccessDialogFactory.Create();
                viewModel.FilePath = filePath;
                dialogService.ShowDialog(viewModel);
            }
            catch (Exception ex)
            {
                // Collection, saving and success-dialog errors all end here with the same generic
                // text as the send path.
                logger.LogError(ex, "Error during saving report");

                var errorDialogViewModel = errorDialogFactory.Create();
                errorDialogViewModel.Text = "No user report is generated";
                dialogService.ShowDialog(errorDialogViewModel);
            }
        }

        /// <summary>
        /// Same handling as SendCommandIsBusyChanged. Either command's busy change re-evaluates
        /// whether back navigation is allowed.
        /// </summary>
        private void SaveCommandIsBusyChanged() => mainThreadScheduler.Invoke(() => backCommand.UpdateCanExecute());

        /// <summary>
        /// Asks the user to confirm quitting while a send or save is running. It reuses the outer
        /// view model's dialog factory and dialog service.
        /// </summary>
        private class ShutdownApprover : IApplicationShutdownApprover, IDisposable
        {
            private readonly SendOrSaveViewModel viewModel;
            private readonly string message;
            /// <summary>
            /// Keeps the most recent confirmation dialog so that Dispose can close it. It stays
            /// null if shutdown was never requested.
            /// </summary>
            private IShutdownDialogViewModel shutdownConfirmationViewModel;

            public ShutdownApprover(SendOrSaveViewModel viewModel, string message)
            {
                this.viewModel = Check.NotNull(viewModel, nameof(viewModel));
                this.message = message;
            }

            /// <summary>
            /// Each shutdown request builds a fresh confirmation dialog with the operation's
            /// message. The dialog's result is the answer: accepting it lets the shutdown proceed.
            /// The exit code is not used.
            /// </summary>
            public bool ApproveShutdown(int exitCode)
            {
                shutdownConfirmationViewModel = viewModel.closeConfirmationDialogFactory.Create();
                shutdownConfirmationViewModel.Text = message;
                return viewModel.dialogService.ShowDialog(shutdownConfirmationViewModel);
            }

            /// <summary>
            /// When the operation ends while a confirmation is still open, the dialog is closed
            /// with false. If no dialog was ever shown, nothing happens.
            /// </summary>
            public void Dispose() => shutdownConfirmationViewModel?.Close(false);
        }
    }
}
