/*
 * Drives the antivirus card on the dashboard: whether on-access protection is on, whether the
 * toggle may be used, a busy flag, a status-message resource key, the machine name, the quarantine
 * item count and a command that opens the antivirus workflow. None of these values are cached;
 * each property reads the injected services every time it is accessed. ProvideSubscriptions pairs
 * each source value with the card properties computed from it, through the base class's Bind.
 * Switching protection goes through the enable and disable commands of the scan controls, and the
 * new state comes back through the manager's ScanState.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Av.Presentation.Workflows.Main;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.Workflows;
using Foundation.Sdk.Composition;
using Foundation.Composition.Lifetimes;
using System.Linq;
using Suite.Common.Av.Communication;
using Calvotor.Abstractions.Engine;
using Calvotor.Abstractions.OnAccessScan;
using Calvotor.Abstractions.Update;
using Suite.Common.EnvironmentInfo;

namespace Suite.Client.Av.Presentation.ViewModels
{
    internal sealed class AvDashboardCardViewModel : ViewModel, IAvDashboardCardViewModel
    {
        private readonly IQuarantine quarantine;
        private readonly IOnAccessScanManager onAccessScanManager;
        private readonly IEnvironmentInfoProvider environmentInfoProvider;
        private readonly IAntivirusStatusInfo antivirusStatusInfo;
        private readonly IOnAccessScanControls onAccessScanControls;
        private readonly IAntivirusUpdateInfo antivirusUpdateInfo;
        /// <summary>
        /// Built once in the constructor. The workflow manager and factory are held only by this
        /// command's lambda, not by fields.
        /// </summary>
        private readonly IPresentationCommand openDetailsCommand;

        public AvDashboardCardViewModel(
            IQuarantine quarantine,
            IAntivirusStatusInfo antivirusStatusInfo,

            IWorkflowManager workflowManager,
            IOnAccessScanControls accessScanControls,
            IOnAccessScanManager onAccessScanManager,
            IFactory<IAntivirusWorkflow> antivirusWorkflowFactory,
            IEnvironmentInfoProvider environmentInfoProvider,
            IAntivirusUpdateInfo antivirusUpdateInfo)
        {
            Check.NotNull(quarantine, $"{nameof(quarantine)} is null");
            Check.NotNull(antivirusStatusInfo, $"{nameof(antivirusStatusInfo)} is null");
            Check.NotNull(workflowManager, nameof(workflowManager));
            Check.NotNull(accessScanControls, nameof(accessScanControls));
            Check.NotNull(onAccessScanManager, nameof(onAccessScanManager));
            Check.NotNull(antivirusWorkflowFactory, nameof(antivirusWorkflowFactory));
            Check.NotNull(environmentInfoProvider, nameof(environmentInfoProvider));
            Check.NotNull(antivirusUpdateInfo, nameof(antivirusUpdateInfo));

            this.quarantine = quarantine;
            this.antivirusStatusInfo = antivirusStatusInfo;
            this.onAccessScanControls = accessScanControls;
            this.onAccessScanManager = onAccessScanManager;
            this.environmentInfoProvider = environmentInfoProvider;
            this.antivirusUpdateInfo = antivirusUpdateInfo;

            // A new transient workflow is created each time the command runs, so no workflow
            // instance is reused between openings of the details view.
            openDetailsCommand = new AsyncCommand(() => workflowManager.RunAsync(antivirusWorkflowFactory.CreateTransient()));
        }

        public int Order => 0;

        /// <summary>
        /// Busy covers two stages: a command that has started but not yet moved the manager, and
        /// the manager's own Enabling or Disabling state.
        /// </summary>
        public bool IsBusy => onAccessScanManager.ScanState is AvOnAccessScanState.Enabling or AvOnAccessScanState.Disabling ||
                              onAccessScanControls.EnableCommand.IsBusy || onAccessScanControls.DisableCommand.IsBusy;

        /// <summary>
        /// For example, if the engine is Initialized, CanBeEnabled is true, ScanState is Enabled
        /// and neither command is running, this is true. The toggle is therefore also available for
        /// switching protection off, not only on.
        /// </summary>
        public bool IsEnableAvailable =>
            onAccessScanManager.EngineState == OnAccessEngineState.Initialized && onAccessScanManager.CanBeEnabled && !IsBusy;

        public bool IsEnabled
        {
            get => onAccessScanManager.ScanState == AvOnAccessScanState.Enabled;
            // The setter does not read the assigned value. It runs DisableCommand when the scan is
            // currently Enabled, and EnableCommand in every other state.
            set
            {
                if (IsEnabled)
                {
                    onAccessScanControls.DisableCommand.Execute(null);
                }
                else
                {
                    onAccessScanControls.EnableCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// The value is a resource key, not display text, and it is recomputed on every read.
        /// </summary>
        public string StatusMessage => GetStatusMessage();

        public string DeviceName => environmentInfoProvider.MachineName;

        public int QuarantinedCount => quarantine.Items.Count;

        public IPresentationCommand OpenDetailsCommand => openDetailsCommand;

        /// <summary>
        /// Each computed property is bound to every input it reads. A source that is left out here
        /// would leave that property stale after the source changes.
        /// </summary>
        protected override IEnumerable<IDisposable> ProvideSubscriptions()
        {
            yield return Bind(() => onAccessScanManager.ScanState,
                () => IsBusy);
            yield return Bind(() => onAccessScanControls.EnableCommand.IsBusy, () => IsBusy);
            yield return Bind(() => onAccessScanControls.DisableCommand.IsBusy, () => IsBusy);
            yield return Bind(() => onAccessScanManager.EngineState,
                () => IsEnableAvailable);
            yield return Bind(() => onAccessScanManager.CanBeEnabled, () => IsEnableAvailable);
            yield return Bind(() => onAccessScanManager.ScanState, () => IsEnableAvailable);
            yield return Bind(() => onAccessScanControls.EnableCommand.IsBusy, () => IsEnableAvailable);
            yield return Bind(() => onAccessScanControls.DisableCommand.IsBusy, () => IsEnableAvailable);
            yield return Bind(() => onAccessScanManager.ScanState, () => IsEnabled);


            // StatusMessage reads nine separate values across update, engine, scan and command
            // state, so each of them is bound on its own line.
            yield return Bind(() => antivirusUpdateInfo.UpdateState, () => StatusMessage);
            yield return Bind(() => antivirusStatusInfo.EngineState, () => StatusMessage);
            yield return Bind(() => onAccessScanManager.EngineState, () => StatusMessage);
            yield return Bind(() => onAccessScanManager.ScanState, () => StatusMessage);
            yield return Bind(() => onAccessScanManager.CanBeEnabled, () => StatusMessage);
            yield return Bind(() => onAccessScanManager.ScanSettingState, () => StatusMessage);
            yield return Bind(() => onAccessScanManager.ResumeTime, () => StatusMessage);
            yield return Bind(() => onAccessScanControls.EnableCommand.IsBusy, () => StatusMessage);
            yield return Bind(() => onAccessScanControls.DisableCommand.IsBusy, () => StatusMessage);
            yield return Bind(() => quarantine.Items.Count, () => QuarantinedCount);
        }

        /// <summary>
        /// Checks run in order of precedence: an update in progress comes first, then an
        /// uninitialized antivirus engine, then the on-access engine and scan state. For example,
        /// while the database is Installing, the DatabaseUpdate key is returned even if scanning is
        /// Enabled. Inside the scan switch, Enabling or a busy EnableCommand is checked before
        /// Disabling or a busy DisableCommand, and both come before Enabled. If neither command is
        /// busy, ScanState is not transitional or Enabled, CanBeEnabled is true and the setting
        /// state is not Disabled, the result is string.Empty. Any on-access engine state other than
        /// Uninitialized or Initialized yields the Description key.
        /// </summary>
        private string GetStatusMessage()
        {
            return antivirusUpdateInfo.UpdateState switch
            {
                EngineUpdateState.Updating or EngineUpdateState.Installing
                    => "AntivirusCardOption_Available_DatabaseUpdate0",
                _ when antivirusStatusInfo.EngineState == EngineState.Uninitialized
                    => "AntivirusCardOption_Available_NotInstalled0",
                _ => onAccessScanManager.EngineState switch
                {
                    OnAccessEngineState.Uninitialized
                        => "AntivirusCardOption_Available_Unknown0",
                    OnAccessEngineState.Initialized
                        => onAccessScanManager.ScanState switch
                        {
                            AvOnAccessScanState.Enabling
                                => "AntivirusCardOption_Available_TurningOn0",
                            _ when onAccessScanControls.EnableCommand.IsBusy
                                => "AntivirusCardOption_Available_TurningOn0",
                            AvOnAccessScanState.Disabling
                                => "AntivirusCardOption_Available_TurningOff0",
                            _ when onAccessScanControls.DisableCommand.IsBusy
                                => "AntivirusCardOption_Available_TurningOff0",
                            AvOnAccessScanState.Enabled
                                => "AntivirusCardOption_Available_Enabled0",
                            _
                                when !onAccessScanManager.CanBeEnabled
                                => "AntivirusCardOption_Description0",
                            _ => onAccessScanManager.ScanSettingState switch
                            {
                                AvOnAccessScanSettingState.Disabled
                                    => "AntivirusCardOption_Available_Disabled0",
                                _ => string.Empty,
                            },
                        },
                    _ => "AntivirusCardOption_Description0",
                },
            };
        }
    }
}
