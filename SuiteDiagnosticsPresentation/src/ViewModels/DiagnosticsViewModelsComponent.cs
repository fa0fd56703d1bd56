/*
 * Registers the diagnostics page and dialog view models with the composition registrar. Each
 * interface maps to its internal implementation, so other code only ever asks for the interface.
 * Every registration is transient, so each resolution builds a fresh instance and no two screens
 * or dialogs share state. For example, each Learn More click on the dashboard gets a new info
 * dialog. A new view model type can only be resolved through its interface once a line for it is
 * added here.
 */
namespace Suite.Diagnostics.Presentation.ViewModels
{
	using Foundation.Composition;
	using Foundation.Sdk.Presentation.Composition;
	using Suite.Diagnostics.Presentation.ViewModels.Dialogs;

	/// <summary>
	/// The base component looks view models up by a name suffix it reads through the obfuscator's
	/// string decryptor, which decodes nothing, so it finds none; they are registered here instead.
	/// </summary>
	public sealed class DiagnosticsViewModelsComponent: ViewModelsComponent
	{
		protected override void OnRegister(ICompositionRegistrar registrar)
		{
			// These are the navigable pages, such as the dashboard and send-or-save targets.
			registrar.RegisterTransient<IMainViewModel, MainViewModel>();
			registrar.RegisterTransient<IWizardMainViewModel, WizardMainViewModel>();
			registrar.RegisterTransient<IDashboardViewModel, DashboardViewModel>();
			registrar.RegisterTransient<ISendOrSaveViewModel, SendOrSaveViewModel>();
			registrar.RegisterTransient<IRepairViewModel, RepairViewModel>();
			registrar.RegisterTransient<ICleanupInstallationViewModel, CleanupInstallationViewModel>();

			// Dialog view models are shown through the dialog service or the dialog region, not
			// navigated to as pages.
			registrar.RegisterTransient<IDescriptionDialogViewModel, DescriptionDialogViewModel>();
			registrar.RegisterTransient<IErrorDialogViewModel, ErrorDialogViewModel>();
			registrar.RegisterTransient<IInfoDialogViewModel, InfoDialogViewModel>();
			registrar.RegisterTransient<INotifyDialogViewModel, NotifyDialogViewModel>();
			registrar.RegisterTransient<IRebootDialogViewModel, RebootDialogViewModel>();
			registrar.RegisterTransient<IRepairConfirmDialogViewModel, RepairConfirmDialogViewModel>();
			registrar.RegisterTransient<IReportSaveSuccessDialogViewModel, ReportSaveSuccessDialogViewModel>();
			registrar.RegisterTransient<IReportSendSuccessDialogViewModel, ReportSendSuccessDialogViewModel>();
			registrar.RegisterTransient<IShutdownDialogViewModel, ShutdownDialogViewModel>();
		}
	}
}
