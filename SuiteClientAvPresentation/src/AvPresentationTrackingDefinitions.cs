/*
 * Registers a fixed list of tracking definitions that tie members of the antivirus presentation
 * view models to TrackingKeys entries, and releases those registrations on disposal. The Tracking
 * iterator builds each definition with TrackingDefinitionBuilder. A definition names a view-model
 * interface, a member given as a string, and the key to report, and some add a notes selector that
 * reads a value from the view model. Initialize hands every definition to the registrar and keeps
 * the IDisposable it returns. Dispose disposes those handles, so Initialize has to run first for
 * Dispose to release anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Suite.Client.Av.Presentation.ViewModels;
using Suite.Client.Av.Presentation.ViewModels.Usb;
using Suite.Common.Av;
#nullable enable

namespace Suite.Client.Av.Presentation
{
    /// <summary>
    /// Holds the registrar and the handle of every registration it made, and releases the handles
    /// in Dispose.
    /// </summary>
    internal sealed class AvPresentationTrackingDefinitions : IContainerScopeService, IDisposable
    {
        /// <summary>
        /// Receives every definition from Tracking during Initialize. Each Register call returns an
        /// IDisposable, which is kept in _disposables.
        /// </summary>
        private readonly IViewModelTrackingDefinitionRegistrar _registrar;

        /// <summary>
        /// Holds one handle per registered definition, in the order Tracking yields them. The list
        /// stays empty until Initialize runs, so calling Dispose before Initialize does nothing.
        /// Dispose leaves the entries in the list.
        /// </summary>
        private readonly List<IDisposable> _disposables = new List<IDisposable>();

        /// <summary>
        /// Only stores the registrar. No definition is registered until Initialize is called.
        /// </summary>
        public AvPresentationTrackingDefinitions(IViewModelTrackingDefinitionRegistrar registrar)
        {
            // The registrar must be non-null here because Initialize converts the method group
            // _registrar.Register to a delegate, and that conversion needs a non-null target.
            Check.NotNull(registrar, nameof(registrar));

            _registrar = registrar;
        }

        /// <summary>
        /// Registers the whole list in one pass. Tracking is an iterator and Select is lazy, so no
        /// definition is built or registered until AddRange enumerates them. Each access to
        /// Tracking runs the builders again and produces fresh definition objects.
        /// </summary>
        public void Initialize()
        {
            // Example: the 43 entries yielded below lead to 43 Register calls and 43 handles in
            // _disposables, stored in the same order.
            _disposables.AddRange(Tracking.Select(_registrar.Register));
        }

        public void Dispose()
        {
            // Disposes the handles in registration order. If one Dispose call throws, ForEach
            // stops and the handles after it are not disposed.
            _disposables.ForEach(disposable => disposable.Dispose());
        }

        /// <summary>
        /// A static iterator, so nothing is built until it is enumerated, and each enumeration
        /// builds every definition anew. The member names are plain strings that the compiler does
        /// not check against the interfaces. The lambdas passed to the second Action and to Notes
        /// are checked, because they are typed code.
        /// </summary>
        private static IEnumerable<ViewModelTrackingDefinition> Tracking
        {
            get
            {
                // An Action<T>(name) entry gives only the view-model type and the member name.
                // Property entries further down also give a value type. The lambda sets the key
                // reported for this member.
                yield return TrackingDefinitionBuilder
                    .Action<IAvOnboardingViewModel>("CloseAction")
                    .Action(builder => builder.Action(TrackingKeys.Onboarding.CloseControl));

                yield return TrackingDefinitionBuilder
                    .Action<IAvOnboardingRealtimeViewModel>("CloseRealtimeVpnOnboardingAction")
                    .Action(builder => builder.Action(TrackingKeys.OnboardingRealtime.CloseControl));

                // The member name OpenAction appears here and in four more entries below, each on
                // a different view-model interface with its own key. The interface type is what
                // separates these definitions.
                yield return TrackingDefinitionBuilder
                    .Action<IAvMenuButtonViewModel>("OpenAction")
                    .Action(builder => builder.Action(TrackingKeys.AvMenu.OpenControl));

                // Unlike the neighbouring menu-button entries, this one takes its key from the
                // ColorSelection group.
                yield return TrackingDefinitionBuilder
                    .Action<IAvRecoverFilesMenuButtonViewModel>("OpenAction")
                    .Action(builder => builder.Action(TrackingKeys.ColorSelection.RecoverFilesMenuButtonOpenControl));

                yield return TrackingDefinitionBuilder
                    .Action<IAvSettingsMenuButtonViewModel>("OpenAction")
                    .Action(builder => builder.Action(TrackingKeys.AvMenu.OpenSettingsControl));

                // A Property<TViewModel, TValue> entry also states the tracked property's value
                // type, here Boolean. Notes adds a selector evaluated on the view model, here
                // IsEnabled. That is a different member from the one named in the string.
                yield return TrackingDefinitionBuilder
                    .Property<IReadyToScanViewModel, Boolean>("UpdateGuardIsPausedProperty")
                    .Action(builder => builder.Action(TrackingKeys.ReadyToScan.UpdateGuardToggleControl)
                        .Notes(vm => vm.IsEnabled));

                yield return TrackingDefinitionBuilder
                    .Action<IUsbManagerMenuButtonViewModel>("OpenAction")
                    .Action(builder => builder.Action(TrackingKeys.Usb.OpenControl));

                // These two entries share IThreatsCardViewModel and differ only by member name and
                // key. The same pattern repeats for the scan progress, scan result, quarantine and
                // dialog view models below.
                yield return TrackingDefinitionBuilder
                    .Action<IThreatsCardViewModel>("InspectAction")
                    .Action(builder => builder.Action(TrackingKeys.ThreatsCard.InspectButton));

                yield return TrackingDefinitionBuilder
                    .Action<IThreatsCardViewModel>("OpenDetailsAction")
                    .Action(builder => builder.Action(TrackingKeys.ThreatsCard.DetailsButton));

                yield return TrackingDefinitionBuilder
                    .Action<IScanTypeCardViewModel>("OpenScanConfigAction")
                    .Action(builder => builder.Action(TrackingKeys.ScanTypeCard.ScanTypeButton));

                yield return TrackingDefinitionBuilder
                    .Action<IScanTypeCardViewModel>("StartScanAction")
                    .Action(builder => builder.Action(TrackingKeys.ScanType.StartScanButton));

                yield return TrackingDefinitionBuilder
                    .Action<IScanProgressViewModel>("OpenDetailsAction")
                    .Action(builder => builder.Action(TrackingKeys.ScanProgress.DetailsButton));

                yield return TrackingDefinitionBuilder
                    .Action<IScanProgressViewModel>("MinimizeAction")
                    .Action(builder => builder.Action(TrackingKeys.ScanProgress.MinimizeButton));

                yield return TrackingDefinitionBuilder
                    .Action<IScanProgressViewModel>("CancelAction")
                    .Action(builder => builder.Action(TrackingKeys.ScanProgress.CancelScanButton));

                yield return TrackingDefinitionBuilder
                    .Action<IScanResultNoThreatsViewModel>("ScanDoneAction")
                    .Action(builder => builder.Action(TrackingKeys.ScanResultNoThreats.DoneButton));

                yield return TrackingDefinitionBuilder
                    .Action<IScanResultThreatsViewModel>("OpenDetailsAction")
                    .Action(builder => builder.Action(TrackingKeys.ScanResultThreats.DetailsButton));

                yield return TrackingDefinitionBuilder
                    .Action<IScanResultThreatsViewModel>("DisinfectAction")
                    .Action(builder => builder.Action(TrackingKeys.ScanResultThreats.DisinfectButton));

                yield return TrackingDefinitionBuilder
                    .Action<IScanResultThreatsViewModel>("IgnoreAction")
                    .Action(builder => builder.Action(TrackingKeys.ScanResultThreats.IgnoreButton));

                // The value type is the enum OnDemandScanType, and the note reads the view model's
                // Type.
                yield return TrackingDefinitionBuilder
                    .Property<IScanTypeViewModel, OnDemandScanType>("StartScanProperty")
                    .Action(builder => builder.Action(TrackingKeys.ScanType.SelectScanTypeControl)
                        .Notes(vm => vm.Type));

                yield return TrackingDefinitionBuilder
                    .Action<ICustomScanLocationItemViewModel>("NavigateAction")
                    .Action(builder => builder.Action(TrackingKeys.ScanType.CustomScanSelectDirectoriesButton));

                yield return TrackingDefinitionBuilder
                    .Action<IQuarantineItemViewModel>("AddFalsePositiveExclusionAction")
                    .Action(builder => builder.Action(TrackingKeys.Quarantine.AddFalsePositiveExclusionButton));

                yield return TrackingDefinitionBuilder
                    .Action<IQuarantineItemViewModel>("RestoreAction")
                    .Action(builder => builder.Action(TrackingKeys.Quarantine.RestoreButton));

                yield return TrackingDefinitionBuilder
                    .Action<IQuarantineItemViewModel>("ReportFalsePositiveAction")
                    .Action(builder => builder.Action(TrackingKeys.Quarantine.ReportFalsePositiveButton));

                // ViewModels.Dialogs is written partly qualified because that namespace is not
                // imported. It resolves relative to the enclosing Suite.Client.Av.Presentation
                // namespace.
                yield return TrackingDefinitionBuilder
                    .Property<ViewModels.Dialogs.IIgnoreThreatConfirmationDialogViewModel, Boolean>("EnableAddFalsePositiveProperty")
                    .Action(
                        builder => builder.Action(
                            TrackingKeys.IgnoreThreatConfirmationDialog.EditFalsePositiveExclusionCheckbox)
                        .Notes(vm => vm.AddFalsePositiveExclusion));

                yield return TrackingDefinitionBuilder
                    .Action<ViewModels.Dialogs.IIgnoreThreatConfirmationDialogViewModel>("IgnoreAction")
                    .Action(builder => builder.Action(TrackingKeys.IgnoreThreatConfirmationDialog.IgnoreButton));

                yield return TrackingDefinitionBuilder
                    .Action<ViewModels.Dialogs.IIgnoreThreatConfirmationDialogViewModel>("CancelAction")
                    .Action(builder => builder.Action(TrackingKeys.IgnoreThreatConfirmationDialog.CancelButton));

                // This entry and the next track two String properties of the same dialog view
                // model, each with its own key. Their notes read Email and Description.
                yield return TrackingDefinitionBuilder
                    .Property<ViewModels.Dialogs.IReportFalsePositiveDialogViewModel, String>("SetEmailAddressProperty")
                    .Action(builder => builder.Action(TrackingKeys.ReportFalsePositiveDialog.EmailAddressTextBox)
                        .Notes(vm => vm.Email));

                yield return TrackingDefinitionBuilder
                    .Property<ViewModels.Dialogs.IReportFalsePositiveDialogViewModel, String>("SetMessageProperty")
                    .Action(builder => builder.Action(TrackingKeys.ReportFalsePositiveDialog.MessageTextBox)
                        .Notes(vm => vm.Description));

                yield return TrackingDefinitionBuilder
                    .Action<ViewModels.Dialogs.IReportFalsePositiveDialogViewModel>("ReportFalsePositiveAction")
                    .Action(builder => builder.Action(TrackingKeys.ReportFalsePositiveDialog.ReportButton));

                yield return TrackingDefinitionBuilder
                    .Action<ViewModels.Dialogs.IReportFalsePositiveDialogViewModel>("CancelAction")
                    .Action(builder => builder.Action(TrackingKeys.ReportFalsePositiveDialog.CancelButton));

                yield return TrackingDefinitionBuilder
                    .Action<ViewModels.Dialogs.IReportFalsePositiveDialogViewModel>("CloseAction")
                    .Action(builder => builder.Action(TrackingKeys.ReportFalsePositiveDialog.CloseButton));

                // Notes is used on an Action entry here, so a note is not limited to Property
                // definitions. It reads SelectedCount from the dialog view model.
                yield return TrackingDefinitionBuilder
                    .Action<ViewModels.Dialogs.IThreatDetailsDialogViewModel>("DisinfectSelectedAction")
                    .Action(builder => builder.Action(TrackingKeys.ThreatDetailsDialog.DisinfectSelectedButton)
                        .Notes(vm => vm.SelectedCount));

                yield return TrackingDefinitionBuilder
                    .Action<ViewModels.Dialogs.IThreatDetailsDialogViewModel>("CloseAction")
                    .Action(builder => builder.Action(TrackingKeys.ThreatDetailsDialog.CloseButton));

                yield return TrackingDefinitionBuilder
                    .Action<IIgnoredThreatItemViewModel>("ViewDetailsAction")
                    .Action(builder => builder.Action(TrackingKeys.IgnoredThreat.ViewDetailsButton));

                // The member named NavigateAction is reported under the BackButton key of
                // IgnoredThreats.
                yield return TrackingDefinitionBuilder
                    .Action<IIgnoredThreatsViewModel>("NavigateAction")
                    .Action(builder => builder.Action(TrackingKeys.IgnoredThreats.BackButton));

                yield return TrackingDefinitionBuilder
                    .Action<IIgnoredThreatsViewModel>("CloseThreatWithinDialogAction")
                    .Action(builder => builder.Action(TrackingKeys.IgnoredThreats.CloseControl));

                yield return TrackingDefinitionBuilder
                    .Action<IQuarantineViewModel>("GoToSelectedFileLocationAction")
                    .Action(builder => builder.Action(TrackingKeys.Quarantine.GoToLocationButton));

                yield return TrackingDefinitionBuilder
                    .Action<IQuarantineViewModel>("DeleteItemAction")
                    .Action(builder => builder.Action(TrackingKeys.Quarantine.DeleteItemButton));

                yield return TrackingDefinitionBuilder
                    .Action<IQuarantineViewModel>("DeleteAllAction")
                    .Action(builder => builder.Action(TrackingKeys.Quarantine.DeleteAllButton));

                yield return TrackingDefinitionBuilder
                    .Action<IActivityViewModel>("OpenActivityItemAction")
                    .Action(builder => builder.Action(TrackingKeys.Activity.OpenDetailsButton));

                yield return TrackingDefinitionBuilder
                    .Action<IAvDashboardCardViewModel>("OpenSettingsAction")
                    .Action(builder => builder.Action(TrackingKeys.AvDashboardCard.SettingsToggleControl));

                // The value type can itself be a view-model interface, here
                // IScheduleTermViewModel. The note reads SelectedScanFrequency.
                yield return TrackingDefinitionBuilder
                    .Property<IScheduleScanSettingsContentViewModel, IScheduleTermViewModel>(
                        "UpdateFrequencyDaysProperty")
                    .Action(builder => builder.Action(TrackingKeys.ScheduleScanSettings.ScanFrequencyDropDown)
                        .Notes(vm => vm.SelectedScanFrequency));

                // Last definition yielded: a TimeSpan property whose note reads ScanTime. An entry
                // added anywhere in this block is registered by the next Initialize call, in yield
                // order.
                yield return TrackingDefinitionBuilder
                    .Property<IScheduleScanSettingsContentViewModel, TimeSpan>("UpdateScanTimeProperty")
                    .Action(builder => builder.Action(TrackingKeys.ScheduleScanSettings.ScanTimeDropDown)
                        .Notes(vm => vm.ScanTime));
            }
        }
    }
}
