/*
 * Drives a dashboard screen that starts and ends a diagnostic session through the session service,
 * navigates back or to the send-or-save screen, and opens an info dialog. The constructor
 * subscribes to the service's active-changed event, and OnCleanup removes that handler; Dispose
 * reaches OnCleanup through Cleanup. Each time the event fires, the view re-reads IsSessionActive
 * and the start and end commands re-check whether they can run. Their predicates are opposites, so
 * exactly one of the two is enabled. Ending a session waits for the service call and then opens
 * the send-or-save view.
 */
namespace Suite.Diagnostics.Presentation.ViewModels
{
	using System;
	using System.Threading.Tasks;
	using System.Windows.Input;
	using Foundation.Sdk.Composition;
	using Foundation.Sdk.Presentation.Threading;
	using Foundation.Sdk.Presentation.ViewModels;
	using Foundation.Sdk.Presentation.ViewModels.Dialogs;
	using Foundation.Composition.Lifetimes;
	using Foundation.Annotations;
	using Suite.Diagnostics.Presentation.ViewModels.Dialogs;
	using Suite.Diagnostics.Services;

	internal sealed class DashboardViewModel: ViewModel, IDashboardViewModel
	{
		private readonly IDiagnosticSessionService diagnosticSessionService;
		private readonly INavigationService navigationService;
		private readonly IDialogService dialogService;
		private readonly IFactory<IInfoDialogViewModel> infoDialogFactory;
		private readonly IUIThreadScheduler mainThreadScheduler;

		private readonly RelayCommand startDiagnosticSessionCommand;
		private readonly RelayCommand endDiagnosticSessionCommand;
		private readonly RelayCommand collectDiagnosticCommand;
		private readonly ICommand backCommand;
		private readonly ICommand learnMoreCommand;

		public DashboardViewModel(
			IDiagnosticSessionService diagnosticSessionService, 
			INavigationService navigationService, 
			IDialogService dialogService,
			IFactory<IInfoDialogViewModel> infoDialogFactory,
			IUIThreadScheduler mainThreadScheduler)
		{
			this.diagnosticSessionService = Check.NotNull(diagnosticSessionService, nameof(diagnosticSessionService));
			this.navigationService = Check.NotNull(navigationService, nameof(navigationService));
			this.dialogService = Check.NotNull(dialogService, nameof(dialogService));
			this.infoDialogFactory = Check.NotNull(infoDialogFactory, nameof(infoDialogFactory));
			this.mainThreadScheduler = Check.NotNull(mainThreadScheduler, nameof(mainThreadScheduler));

			// The service holds a reference to this view model through this handler until
			// OnCleanup removes it.
			this.diagnosticSessionService.IsSessionActiveChanged += this.OnSessionActiveStatusChanged;

			this.backCommand = new RelayCommand(_ => this.navigationService.NavigateBack()) ;
			// Both predicates read the service's current state, but buttons only re-check them
			// when UpdateCanExecute is called from OnSessionActiveStatusChanged.
			this.startDiagnosticSessionCommand = new RelayCommand(_ => this.StartDiagnosticSessionAsync(), () => !this.IsSessionActive);
			this.endDiagnosticSessionCommand = new RelayCommand(_ => this.EndDiagnosticSessionAsync(), () => this.IsSessionActive);
			this.collectDiagnosticCommand = new RelayCommand(_ => this.CollectDiagnostic());
			this.learnMoreCommand = new RelayCommand(this.ShowLearnMoreInfo) ;
		}

		public ICommand BackCommand => this.backCommand;

		public ICommand StartDiagnosticSessionCommand => this.startDiagnosticSessionCommand;

		public ICommand EndDiagnosticSessionCommand => this.endDiagnosticSessionCommand;

		public ICommand CollectDiagnosticCommand => this.collectDiagnosticCommand;

		public ICommand LearnMoreCommand => this.learnMoreCommand;

		/// <summary>
		/// This reads through to the service on every get and keeps no cached copy, so a binding
		/// gets the current value when it re-reads after the change notification.
		/// </summary>
		public bool IsSessionActive => this.diagnosticSessionService.IsSessionActive;

		protected override void OnCleanup()
		{
			this.diagnosticSessionService.IsSessionActiveChanged -= this.OnSessionActiveStatusChanged;

			base.OnCleanup();
		}

		public void Dispose()
			=> this.Cleanup();

		/// <summary>
		/// The factory builds a new dialog view model on each call, because the type is registered
		/// as transient.
		/// </summary>
		private void ShowLearnMoreInfo(object? _)
		{
			var infoDialog = this.infoDialogFactory.Create();

			this.dialogService.ShowDialog(infoDialog);
		}

		private async Task StartDiagnosticSessionAsync()
			=> await this.diagnosticSessionService.StartSessionAsync().ConfigureAwait(false);

		private async Task EndDiagnosticSessionAsync()
		{
			await this.diagnosticSessionService.EndSessionAsync().ConfigureAwait(false);
		
			// Navigate to send or save view
			this.CollectDiagnostic();
		}

		/// <summary>
		/// The collect command and the end-session path both use this, so both lead to the same
		/// send-or-save navigation.
		/// </summary>
		private void CollectDiagnostic()
		{
			this.navigationService.Navigate<ISendOrSaveViewModel>();
		}

		/// <summary>
		/// The property notification is raised on whichever thread raised the event, while the
		/// command refresh is passed through the UI thread scheduler.
		/// </summary>
		private void OnSessionActiveStatusChanged(object? sender, EventArgs eventArgs)
		{
			this.RaisePropertyChanged(nameof(this.IsSessionActive));

			this.mainThreadScheduler.Invoke(
				() => 
				{
					this.startDiagnosticSessionCommand.UpdateCanExecute();
					this.endDiagnosticSessionCommand.UpdateCanExecute();
				});
		}
	}
}
