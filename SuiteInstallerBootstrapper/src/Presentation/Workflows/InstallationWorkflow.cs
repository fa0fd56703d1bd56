/*
 * Drives the installer UI in the main region by mapping each installer stage to a view model and
 * turning submitted workflow actions into launcher calls. Running subscribes to state changes and
 * shows the current stage at once, and exit unsubscribes. State changes are run through the
 * UI-thread scheduler before navigating. Before an install or modify, a submission passes through
 * warning screens for incompatible software and for other antivirus or Brinotia products. Each
 * warning receives the original WorkflowData, and a submission whose sender is that warning's view
 * model skips that warning's check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Composition.Lifetimes;
using Foundation.Installer.Bootstrapper;
using Foundation.Installer.Bootstrapper.Presentation;
using Foundation.Installer.Common.SystemInfo.SecurityCenter;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Installer.Bootstrapper.Presentation.ViewModels;
using Suite.Installer.Bootstrapper.Services;
using Suite.Installer.Bootstrapper.Services.IncompatibleSoftware;

namespace Suite.Installer.Bootstrapper.Presentation.Workflows;

internal sealed class InstallationWorkflow : Workflow
{
	private readonly IInstallerStateInfo _installerStateInfo;
	private readonly IInstallationProcessLauncher _installationProcessLauncher;
	private readonly HeaderOptions _headerOptions;
	private readonly IPlanInfo _planInfo;
	private readonly IApplyResult _applyResult;
	private readonly IBootstrapperCommand _bootstrapperCommand;
	private readonly IUIThreadScheduler _mainThreadScheduler;
	private readonly IAnotherAntivirusInstalledChecker _anotherAntivirusInstalledChecker;
	private readonly IBrinotiaProductsInstalledChecker _brinotiaProductsInstalledChecker;
	private readonly IIncompatibleSoftwareChecker _incompatibleSoftwareChecker;

	public InstallationWorkflow(IRegionLeasing regionLeasing,
		IInstallerStateInfo installerStateInfo,
		IInstallationProcessLauncher installationProcessLauncher,
		HeaderOptions headerOptions,
		IPlanInfo planInfo,
		IApplyResult applyResult,
		IBootstrapperCommand bootstrapperCommand,
		IUIThreadScheduler mainThreadScheduler,
		IAnotherAntivirusInstalledChecker anotherAntivirusInstalledChecker,
		IBrinotiaProductsInstalledChecker brinotiaProductsInstalledChecker,
		IIncompatibleSoftwareChecker incompatibleSoftwareChecker)
		: base(regionLeasing)
	{
		// regionLeasing is checked here only after it has already been handed to the base
		// constructor.
		Check.NotNull(regionLeasing, nameof(regionLeasing));
		Check.NotNull(installerStateInfo, nameof(installerStateInfo));
		Check.NotNull(installationProcessLauncher, nameof(installationProcessLauncher));
		Check.NotNull(headerOptions, nameof(headerOptions));
		Check.NotNull(planInfo, nameof(planInfo));
		Check.NotNull(applyResult, nameof(applyResult));
		Check.NotNull(bootstrapperCommand, nameof(bootstrapperCommand));
		Check.NotNull(mainThreadScheduler, nameof(mainThreadScheduler));
		Check.NotNull(anotherAntivirusInstalledChecker, nameof(anotherAntivirusInstalledChecker));
		Check.NotNull(brinotiaProductsInstalledChecker, nameof(brinotiaProductsInstalledChecker));
		Check.NotNull(incompatibleSoftwareChecker, nameof(incompatibleSoftwareChecker));
		_installerStateInfo = installerStateInfo;
		_installationProcessLauncher = installationProcessLauncher;
		_headerOptions = headerOptions;
		_planInfo = planInfo;
		_applyResult = applyResult;
		_bootstrapperCommand = bootstrapperCommand;
		_mainThreadScheduler = mainThreadScheduler;
		_anotherAntivirusInstalledChecker = anotherAntivirusInstalledChecker;
		_brinotiaProductsInstalledChecker = brinotiaProductsInstalledChecker;
		_incompatibleSoftwareChecker = incompatibleSoftwareChecker;
	}

	/// <summary>
	/// This workflow's navigation is bound to the main presentation region.
	/// </summary>
	public override Region Region => PresentationRegions.Main;

	/// <summary>
	/// The handler is subscribed before the current state is read, so a change raised while the
	/// first view is shown is still handled; the method itself finishes synchronously.
	/// </summary>
	protected override Task OnRunAsync(params ExplicitDependency[] dependencies)
	{
		_installerStateInfo.StateChanged += HandleStateChanged;
		GoTo(_installerStateInfo.State, _installerStateInfo.StateData);
		return Task.CompletedTask;
	}

	protected override void OnExit()
	{
		// Without this, later state changes would keep navigating from a workflow that has exited.
		_installerStateInfo.StateChanged -= HandleStateChanged;
		base.OnExit();
	}

	protected override async Task OnSubmitAsync<TData>(TData data)
	{
		// Data of any other type is ignored and the task completes without navigating.
		if (data is WorkflowData workflowData)
		{
			// Only install and modify go through the warning checks; every other action goes
			// straight to the dispatch below.
			if (workflowData.Action == WorkflowActions.Install || workflowData.Action == WorkflowActions.Modify)
			{
				// A null sender, as in WorkflowData.Empty, does not match the warning view model,
				// so the check runs; only a submission from the incompatible-software warning
				// itself skips it.
				if (!(workflowData.Sender?.Sender is IIncompatibleSoftwareWarningViewModel))
				{
					IEnumerable<SoftwareInfo> softwares = _incompatibleSoftwareChecker.GetInstalledIncompatibleSoftware();
					if (softwares.Any())
					{
						this.Navigator.Navigate<IIncompatibleSoftwareWarningViewModel>(
							ExplicitDependency.From(Parameter.Create(softwares)),
							ExplicitDependency.From(workflowData));
						return;
					}
				}

				// Both the antivirus and the Brinotia lists use one warning screen, so one sender
				// check skips both; the first non-empty list wins.
				if (!(workflowData.Sender?.Sender is IAnotherAntivirusWarningViewModel))
				{
					// ConfigureAwait(true) keeps the code after this on the UI thread,
					// including the Navigate calls and the launcher calls below.
					IReadOnlyCollection<AntivirusProduct> antivirusProducts = await _anotherAntivirusInstalledChecker.GetInstalledAntivirusProducts().ConfigureAwait(true);
					// When the list is empty, the Brinotia check below runs next.
					if (antivirusProducts.Any())
					{
						this.Navigator.Navigate<IAnotherAntivirusWarningViewModel>(
							ExplicitDependency.From(Parameter.Create(antivirusProducts.Select(product => product.Name).ToReadOnlyCollection(antivirusProducts.Count))),
							ExplicitDependency.From(workflowData));
						return;
					}

					// This lookup is synchronous, unlike the antivirus lookup above.
					IReadOnlyCollection<string> brinotiaProducts = _brinotiaProductsInstalledChecker.GetInstalledBrinotiaProducts();
					if (brinotiaProducts.Any())
					{
						this.Navigator.Navigate<IAnotherAntivirusWarningViewModel>(
							ExplicitDependency.From(Parameter.Create(brinotiaProducts)),
							ExplicitDependency.From(workflowData));
						return;
					}
				}
			}

			// Reached only when no warning was shown. For example, a Modify sent from the
			// antivirus warning skips that check but still runs the incompatible-software check
			// first. An action matching none of the branches, including a null one, does nothing.
			if (workflowData.Action == WorkflowActions.Install)
			{
				_installationProcessLauncher.Install();
			}
			else if (workflowData.Action == WorkflowActions.Modify)
			{
				_installationProcessLauncher.Modify();
			}
			else if (workflowData.Action == WorkflowActions.Uninstall)
			{
				_installationProcessLauncher.Uninstall();
			}
			else if (workflowData.Action == WorkflowActions.Repair)
			{
				_installationProcessLauncher.Repair();
			}
			else if (workflowData.Action == WorkflowActions.UninstallTornetor)
			{
				_installationProcessLauncher.UninstallTornetor();
			}
			else if (workflowData.Action == WorkflowActions.Configure)
			{
				// The sender's SenderData is passed to the configure view model when present;
				// WorkflowData.Empty has none, so Configure then opens without it.
				if (workflowData.Sender is not null)
				{
					this.Navigator.Navigate<IConfigureViewModel>(
						ExplicitDependency.From(workflowData.Sender));
				}
				else
				{
					this.Navigator.Navigate<IConfigureViewModel>();
				}
			}
		}
	}

	private void HandleStateChanged(object? sender, InstallerStateChangedEventArgs e)
	{
		// Navigation runs through the UI-thread scheduler instead of on the thread that raised the
		// event.
		_mainThreadScheduler.Invoke(() => GoTo(e.InstallerStage, e.Data));
	}

	protected override void OnNavigated(Type targetType)
	{
	}

	/// <summary>
	/// A stage not listed in the switch leaves the current view in place.
	/// </summary>
	private void GoTo(InstallerStage installerStage, object? data)
	{
		switch (installerStage)
		{
			case InstallerStage.Initializing:
				this.Navigator.Navigate<IInitializingViewModel>();
				break;

			case InstallerStage.NotPresent:
				this.Navigator.Navigate<IStartupNotPresentViewModel>();
				break;

			case InstallerStage.Present:
				this.Navigator.Navigate<IStartupPresentViewModel>();
				break;

			case InstallerStage.Upgrade:
				// When the bootstrapper resumed after a reboot, the upgrade stage opens no view
				// and the current one stays.
				if (_bootstrapperCommand.Resume != Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ResumeType.Reboot)
				{
					this.Navigator.Navigate<IStartupUpgradeViewModel>();
				}
				
				break;

			case InstallerStage.Processing:
				// An install plan shows the not-present processing view; any other plan action
				// shows the present one.
				if (_planInfo.Action == PlanAction.Install)
				{
					this.Navigator.Navigate<IProcessingNotPresentViewModel>();
				}
				else
				{
					this.Navigator.Navigate<IProcessingPresentViewModel>();
				}

				break;

			case InstallerStage.TornetorInstallation:
				this.Navigator.Navigate<ITornetorInstallationViewModel>();
				break;

			case InstallerStage.TornetorUninstalling:
				this.Navigator.Navigate<IUninstallingTornetorViewModel>();
				break;

			case InstallerStage.Finished:
				// The installation-finished view is only for an install with no restart required;
				// an install that needs any restart, or any other plan action, gets the generic
				// finished view.
				if (_planInfo.Action == PlanAction.Install &&
					_applyResult.RebootRequired == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ApplyRestart.None)
				{
					this.Navigator.Navigate<IInstallationFinishedViewModel>();
				}
				else
				{
					this.Navigator.Navigate<IFinishedViewModel>();
				}

				break;

			case InstallerStage.Error:
				// Data that is null or not an ErrorData falls back to ErrorData.Unspecified, so
				// the error view model always receives an ErrorData value.
				this.Navigator.Navigate<IErrorViewModel>(
					ExplicitDependency.From(data as ErrorData ?? ErrorData.Unspecified));
				break;
		}
	}
}
