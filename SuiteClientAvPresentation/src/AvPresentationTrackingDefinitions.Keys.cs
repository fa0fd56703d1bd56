using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Foundation.Sdk.Presentation.ViewModels.Tracking.Fluent;
using Suite.Client.Av.Presentation.ViewModels;
using Suite.Client.Av.Presentation.ViewModels.Dialogs;
using Suite.Common.Av;

namespace Suite.Client.Av.Presentation
{
    /// <summary>
    /// Registers the antivirus screens' tracking definitions for as long as the container scope
    /// lives; disposing removes them again. The definitions themselves are built one by one by the
    /// <see cref="DefinitionEnumerator"/>, and the actions and notes they record are below.
    /// </summary>
    internal sealed partial class AvPresentationTrackingDefinitions
    {
        private readonly IViewModelTrackingDefinitionRegistrar _registrar;

        /// <summary>
        /// Filled only by Initialize and emptied by nothing, so it reflects every registration made
        /// so far.
        /// </summary>
        private readonly List<IDisposable> _disposables = new List<IDisposable>();

        /// <summary>
        /// The constructor only stores the registrar. Nothing is registered until Initialize runs,
        /// so if Initialize is never called, Dispose has nothing to release.
        /// </summary>
        public AvPresentationTrackingDefinitions(IViewModelTrackingDefinitionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            _registrar = registrar;
        }

        /// <summary>
        /// Select is lazy, so each definition is built and registered in turn while AddRange walks
        /// the sequence. The DefinitionEnumerator created here is only asked for GetEnumerator,
        /// which returns another fresh instance at state 0. Each call registers the whole sequence
        /// again, so calling this twice leaves two registrations per view model type, and Dispose
        /// receives both handles.
        /// </summary>
        public void Initialize()
        {
            // Each handle that Register returns is kept so that Dispose can undo it.
            _disposables.AddRange(new DefinitionEnumerator().Select(_registrar.Register));
        }

        /// <summary>
        /// Handles are disposed in the order they were registered. The list is not cleared, so a
        /// second Dispose reaches the same handles again. If one handle throws, ForEach stops and
        /// the later handles are not disposed.
        /// </summary>
        public void Dispose()
        {
            _disposables.ForEach(disposable => disposable.Dispose());
        }

        private sealed partial class DefinitionEnumerator
        {
            /// <summary>
            /// 0 before the first definition, -1 once the sequence has ended.
            /// </summary>
            private int state;

            /// <summary>
            /// Null until the first MoveNext returns true. After that it keeps the last definition
            /// returned, even once the sequence has ended.
            /// </summary>
            private ViewModelTrackingDefinition current;

            ViewModelTrackingDefinition IEnumerator<ViewModelTrackingDefinition>.Current => current;

            object IEnumerator.Current => current;

            /// <summary>
            /// The sequence cannot be rewound. Call GetEnumerator again to get a new enumerator
            /// that starts at state 0.
            /// </summary>
            void IEnumerator.Reset() => throw new NotSupportedException();

            /// <summary>
            /// Moves to the terminal state, so MoveNext returns false from then on. Current is left
            /// as it was.
            /// </summary>
            void IDisposable.Dispose() => state = -1;

            /// <summary>
            /// Every enumeration starts from the first definition and builds each one anew.
            /// </summary>
            IEnumerator<ViewModelTrackingDefinition> IEnumerable<ViewModelTrackingDefinition>.GetEnumerator() => new DefinitionEnumerator();

            /// <summary>
            /// Like the generic GetEnumerator, this returns a new instance each time and never this
            /// one, so two enumerations never share state.
            /// </summary>
            IEnumerator IEnumerable.GetEnumerator() => new DefinitionEnumerator();
        }

        /// <summary>
        /// The action recorded for each tracked command or property, and the notes recorded with a
        /// screen. Notes hold counts and names, never what the user typed.
        /// </summary>
        private sealed class Callbacks
        {
            /// <summary>
            /// One shared instance holds every callback, and its fields are built once. Their
            /// lambdas read TrackingKeys only when they are invoked, so the two classes do not
            /// depend on each other's static initialisation order.
            /// </summary>
            public static readonly Callbacks Instance = new Callbacks();

            /// <summary>
            /// Skip is recorded as the onboarding close action, so the recorded name is not the
            /// command name.
            /// </summary>
            public readonly Action<CommandTrackingBuilder<IAvOnboardingViewModel>> OnboardingStartScan = builder => builder.Action(TrackingKeys.Onboarding.StartScanControl);
            public readonly Action<CommandTrackingBuilder<IAvOnboardingViewModel>> OnboardingScheduleScan = builder => builder.Action(TrackingKeys.Onboarding.ScheduleScanControl);
            public readonly Action<CommandTrackingBuilder<IAvOnboardingViewModel>> OnboardingSkip = builder => builder.Action(TrackingKeys.Onboarding.CloseControl);
            public readonly Action<CommandTrackingBuilder<IAvOnboardingRealtimeViewModel>> OnboardingRealtimeGotIt = builder => builder.Action(TrackingKeys.OnboardingRealtime.CloseControl);

            public readonly Action<CommandTrackingBuilder<IAvMenuButtonViewModel>> AvMenuButtonCommand = builder => builder.Action(TrackingKeys.AvMenu.OpenControl);
            public readonly Action<CommandTrackingBuilder<IAvRecoverFilesMenuButtonViewModel>> RecoverFilesMenuButtonCommand = builder => builder.Action(TrackingKeys.ColorSelection.RecoverFilesMenuButtonOpenControl);
            public readonly Action<CommandTrackingBuilder<IAvSettingsMenuButtonViewModel>> SettingsMenuButtonCommand = builder => builder.Action(TrackingKeys.AvMenu.OpenSettingsControl);
            public readonly Action<CommandTrackingBuilder<IUsbManagerMenuButtonViewModel>> UsbManagerMenuButtonCommand = builder => builder.Action(TrackingKeys.Usb.OpenControl);

            /// <summary>
            /// On property callbacks Notes receives the new value. Here that value is the bool
            /// itself, so the note is true or false.
            /// </summary>
            public readonly Action<PropertyTrackingBuilder<IReadyToScanViewModel, bool>> ReadyToScanIsEnabled = builder => builder.Action(TrackingKeys.ReadyToScan.UpdateGuardToggleControl).Notes(value => value);

            /// <summary>
            /// Info is recorded as the inspect button and Open as the details button.
            /// </summary>
            public readonly Action<CommandTrackingBuilder<IThreatsCardViewModel>> ThreatsCardInfo = builder => builder.Action(TrackingKeys.ThreatsCard.InspectButton);
            public readonly Action<CommandTrackingBuilder<IThreatsCardViewModel>> ThreatsCardOpen = builder => builder.Action(TrackingKeys.ThreatsCard.DetailsButton);
            public readonly Action<CommandTrackingBuilder<IScanTypeCardViewModel>> ScanTypeCardInfo = builder => builder.Action(TrackingKeys.ScanTypeCard.InfoButton);
            public readonly Action<CommandTrackingBuilder<IScanTypeCardViewModel>> ScanTypeCardOpen = builder => builder.Action(TrackingKeys.ScanTypeCard.ScanTypeButton);

            public readonly Action<CommandTrackingBuilder<IScanProgressViewModel>> ScanProgressResume = builder => builder.Action(TrackingKeys.ScanProgress.ResumeButton);
            public readonly Action<CommandTrackingBuilder<IScanProgressViewModel>> ScanProgressPause = builder => builder.Action(TrackingKeys.ScanProgress.PauseButton);
            public readonly Action<CommandTrackingBuilder<IScanProgressViewModel>> ScanProgressStop = builder => builder.Action(TrackingKeys.ScanProgress.CancelScanButton);

            public readonly Action<CommandTrackingBuilder<IScanResultNoThreatsViewModel>> ScanResultNoThreatsDone = builder => builder.Action(TrackingKeys.ScanResultNoThreats.DoneButton);
            /// <summary>
            /// A Func notes callback takes the view model and returns the value to record. Here it
            /// is the number of threats when the event fires, for example 3 for three threats.
            /// </summary>
            public readonly Func<IScanResultThreatsViewModel, object> ScanResultThreatsNotes = viewModel => viewModel.Threats.Count;
            /// <summary>
            /// IgnoreAll is recorded as the ignore button and DeleteAll as the disinfect button.
            /// </summary>
            public readonly Action<CommandTrackingBuilder<IScanResultThreatsViewModel>> ScanResultThreatsIgnoreAll = builder => builder.Action(TrackingKeys.ScanResultThreats.IgnoreButton);
            public readonly Action<CommandTrackingBuilder<IScanResultThreatsViewModel>> ScanResultThreatsDeleteAll = builder => builder.Action(TrackingKeys.ScanResultThreats.DisinfectButton);
            public readonly Action<CommandTrackingBuilder<IScanResultThreatsViewModel>> ScanResultThreatsBack = builder => builder.Action(TrackingKeys.ScanResultThreats.BackButton);

            public readonly Func<IScanTypeViewModel, object> ScanTypeNotes = viewModel => viewModel.CustomScanLocations.Count;
            public readonly Action<CommandTrackingBuilder<IScanTypeViewModel>> ScanTypeBack = builder => builder.Action(TrackingKeys.ScanType.BackButton);
            public readonly Action<CommandTrackingBuilder<IScanTypeViewModel>> ScanTypeAddCustomScanLocation = builder => builder.Action(TrackingKeys.ScanType.CustomScanSelectDirectoriesButton);
            /// <summary>
            /// The note is the newly selected OnDemandScanType value.
            /// </summary>
            public readonly Action<PropertyTrackingBuilder<IScanTypeViewModel, OnDemandScanType>> ScanTypeScanType = builder => builder.Action(TrackingKeys.ScanType.SelectScanTypeControl).Notes(value => value);
            public readonly Action<CommandTrackingBuilder<ICustomScanLocationItemViewModel>> CustomScanLocationItemDelete = builder => builder.Action(TrackingKeys.ScanType.CustomScanRemoveDirectoryButton);

            /// <summary>
            /// On command callbacks the note selector receives the item view model, so each of the
            /// three item actions records that item's Name.
            /// </summary>
            public readonly Action<CommandTrackingBuilder<IQuarantineItemViewModel>> QuarantineItemIgnore = builder => builder.Action(TrackingKeys.Quarantine.AddFalsePositiveExclusionButton).Notes(viewModel => viewModel.Name);
            public readonly Action<CommandTrackingBuilder<IQuarantineItemViewModel>> QuarantineItemDelete = builder => builder.Action(TrackingKeys.Quarantine.DeleteItemButton).Notes(viewModel => viewModel.Name);
            public readonly Action<CommandTrackingBuilder<IQuarantineItemViewModel>> QuarantineItemDetails = builder => builder.Action(TrackingKeys.Quarantine.DetailsButton).Notes(viewModel => viewModel.Name);

            public readonly Action<PropertyTrackingBuilder<IIgnoreThreatConfirmationDialogViewModel, bool>> IgnoreThreatConfirmationReportFalsePositive = builder => builder.Action(TrackingKeys.IgnoreThreatConfirmationDialog.EditFalsePositiveExclusionCheckbox).Notes(value => value);
            public readonly Action<CommandTrackingBuilder<IIgnoreThreatConfirmationDialogViewModel>> IgnoreThreatConfirmationConfirm = builder => builder.Action(TrackingKeys.IgnoreThreatConfirmationDialog.IgnoreButton);
            public readonly Action<CommandTrackingBuilder<IIgnoreThreatConfirmationDialogViewModel>> IgnoreThreatConfirmationCancel = builder => builder.Action(TrackingKeys.IgnoreThreatConfirmationDialog.CancelButton);

            /// <summary>
            /// No note is attached, so only the action is recorded and not the text typed into the
            /// note. ErrorMessage below records its text.
            /// </summary>
            public readonly Action<PropertyTrackingBuilder<IReportFalsePositiveDialogViewModel, string>> ReportFalsePositiveUserNote = builder => builder.Action(TrackingKeys.ReportFalsePositiveDialog.MessageTextBox);
            public readonly Action<PropertyTrackingBuilder<IReportFalsePositiveDialogViewModel, string>> ReportFalsePositiveErrorMessage = builder => builder.Action(TrackingKeys.ReportFalsePositiveDialog.ErrorMessage).Notes(value => value);
            public readonly Action<CommandTrackingBuilder<IReportFalsePositiveDialogViewModel>> ReportFalsePositivePrivacyPolicy = builder => builder.Action(TrackingKeys.ReportFalsePositiveDialog.PrivacyPolicyButton);
            public readonly Action<CommandTrackingBuilder<IReportFalsePositiveDialogViewModel>> ReportFalsePositiveReport = builder => builder.Action(TrackingKeys.ReportFalsePositiveDialog.ReportButton);
            public readonly Action<CommandTrackingBuilder<IReportFalsePositiveDialogViewModel>> ReportFalsePositiveCancel = builder => builder.Action(TrackingKeys.ReportFalsePositiveDialog.CancelButton);

            public readonly Func<IThreatDetailsDialogViewModel, object> ThreatDetailsNotes = viewModel => viewModel.Title;
            public readonly Action<CommandTrackingBuilder<IThreatDetailsDialogViewModel>> ThreatDetailsOk = builder => builder.Action(TrackingKeys.ThreatDetailsDialog.CloseButton);
            public readonly Action<CommandTrackingBuilder<IThreatDetailsDialogViewModel>> ThreatDetailsLearnMore = builder => builder.Action(TrackingKeys.ThreatDetailsDialog.LearnMoreButton);

            public readonly Action<CommandTrackingBuilder<IIgnoredThreatItemViewModel>> IgnoredThreatItemUnignore = builder => builder.Action(TrackingKeys.IgnoredThreat.UnignoreButton).Notes(viewModel => viewModel.Name);
            public readonly Func<IIgnoredThreatsViewModel, object> IgnoredThreatsNotes = viewModel => viewModel.Ignored.Count;
            public readonly Action<CommandTrackingBuilder<IIgnoredThreatsViewModel>> IgnoredThreatsBack = builder => builder.Action(TrackingKeys.IgnoredThreats.BackButton);
            public readonly Action<CommandTrackingBuilder<IIgnoredThreatsViewModel>> IgnoredThreatsAddToWhitelist = builder => builder.Action(TrackingKeys.IgnoredThreats.AddToWhitelistButton);
            public readonly Action<CommandTrackingBuilder<IIgnoredThreatsViewModel>> IgnoredThreatsDeleteAllIgnored = builder => builder.Action(TrackingKeys.IgnoredThreats.DeleteAllButton);

            public readonly Func<IQuarantineViewModel, object> QuarantineNotes = viewModel => viewModel.Quarantined.Count;
            public readonly Action<CommandTrackingBuilder<IQuarantineViewModel>> QuarantineIgnoreAll = builder => builder.Action(TrackingKeys.Quarantine.IgnoreAllButton);
            public readonly Action<CommandTrackingBuilder<IQuarantineViewModel>> QuarantineDeleteAll = builder => builder.Action(TrackingKeys.Quarantine.DeleteAllButton);
            public readonly Action<CommandTrackingBuilder<IQuarantineViewModel>> QuarantineBack = builder => builder.Action(TrackingKeys.Quarantine.BackButton);

            public readonly Func<IActivityViewModel, object> ActivityNotes = viewModel => viewModel.Activities.Count;
            public readonly Action<CommandTrackingBuilder<IActivityViewModel>> ActivityClearAll = builder => builder.Action(TrackingKeys.Activity.ClearAllButton);

            public readonly Action<CommandTrackingBuilder<IAvDashboardCardViewModel>> DashboardCardOpenDetails = builder => builder.Action(TrackingKeys.AvDashboardCard.OpenDetailsButton);
            public readonly Action<PropertyTrackingBuilder<IAvDashboardCardViewModel, bool>> DashboardCardIsEnabled = builder => builder.Action(TrackingKeys.AvDashboardCard.SettingsToggleControl).Notes(value => value);

            /// <summary>
            /// The new option must be non-null, because the note reads its Key and records it as a
            /// string.
            /// </summary>
            public readonly Action<PropertyTrackingBuilder<IScheduleScanSettingsContentViewModel, IScheduleTermViewModel>> ScheduleScanSettingsSelectedOption = builder => builder.Action(TrackingKeys.ScheduleScanSettings.ScanFrequencyDropDown).Notes(value => value.Key.ToString());
            public readonly Action<PropertyTrackingBuilder<IScheduleScanSettingsContentViewModel, TimeSpan>> ScheduleScanSettingsSelectedTime = builder => builder.Action(TrackingKeys.ScheduleScanSettings.ScanTimeDropDown).Notes(value => value);
        }

        /// <summary>
        /// The actions the antivirus screens record, grouped by screen.
        /// </summary>
        private static class TrackingKeys
        {
            /// <summary>
            /// Builds the full key from the group and the name. For example, group Onboarding and
            /// name StartScanControl give Av.Onboarding.StartScanControl. Every caller passes
            /// nameof of its own class and field, so renaming either one changes the key that is
            /// recorded.
            /// </summary>
            private static TrackingKey Key(string group, string name) => new TrackingKey("Av." + group + "." + name);

            public static class Onboarding
            {
                public static readonly TrackingKey StartScanControl = Key(nameof(Onboarding), nameof(StartScanControl));
                public static readonly TrackingKey ScheduleScanControl = Key(nameof(Onboarding), nameof(ScheduleScanControl));
                public static readonly TrackingKey CloseControl = Key(nameof(Onboarding), nameof(CloseControl));
            }

            public static class OnboardingRealtime
            {
                public static readonly TrackingKey CloseControl = Key(nameof(OnboardingRealtime), nameof(CloseControl));
            }

            public static class AvMenu
            {
                public static readonly TrackingKey OpenControl = Key(nameof(AvMenu), nameof(OpenControl));
                public static readonly TrackingKey OpenSettingsControl = Key(nameof(AvMenu), nameof(OpenSettingsControl));
            }

            /// <summary>
            /// The recover-files menu button is filed under this group.
            /// </summary>
            public static class ColorSelection
            {
                /// <summary>
                /// The full key is Av.ColorSelection.RecoverFilesMenuButtonOpenControl.
                /// </summary>
                public static readonly TrackingKey RecoverFilesMenuButtonOpenControl = Key(nameof(ColorSelection), nameof(RecoverFilesMenuButtonOpenControl));
            }

            public static class Usb
            {
                public static readonly TrackingKey OpenControl = Key(nameof(Usb), nameof(OpenControl));
            }

            public static class ReadyToScan
            {
                public static readonly TrackingKey UpdateGuardToggleControl = Key(nameof(ReadyToScan), nameof(UpdateGuardToggleControl));
            }

            public static class ThreatsCard
            {
                public static readonly TrackingKey InspectButton = Key(nameof(ThreatsCard), nameof(InspectButton));
                public static readonly TrackingKey DetailsButton = Key(nameof(ThreatsCard), nameof(DetailsButton));
            }

            public static class ScanTypeCard
            {
                public static readonly TrackingKey InfoButton = Key(nameof(ScanTypeCard), nameof(InfoButton));
                public static readonly TrackingKey ScanTypeButton = Key(nameof(ScanTypeCard), nameof(ScanTypeButton));
            }

            public static class ScanProgress
            {
                public static readonly TrackingKey ResumeButton = Key(nameof(ScanProgress), nameof(ResumeButton));
                public static readonly TrackingKey PauseButton = Key(nameof(ScanProgress), nameof(PauseButton));
                public static readonly TrackingKey CancelScanButton = Key(nameof(ScanProgress), nameof(CancelScanButton));
            }

            public static class ScanResultNoThreats
            {
                public static readonly TrackingKey DoneButton = Key(nameof(ScanResultNoThreats), nameof(DoneButton));
            }

            public static class ScanResultThreats
            {
                public static readonly TrackingKey IgnoreButton = Key(nameof(ScanResultThreats), nameof(IgnoreButton));
                public static readonly TrackingKey DisinfectButton = Key(nameof(ScanResultThreats), nameof(DisinfectButton));
                public static readonly TrackingKey BackButton = Key(nameof(ScanResultThreats), nameof(BackButton));
            }

            public static class ScanType
            {
                public static readonly TrackingKey BackButton = Key(nameof(ScanType), nameof(BackButton));
                public static readonly TrackingKey SelectScanTypeControl = Key(nameof(ScanType), nameof(SelectScanTypeControl));
                public static readonly TrackingKey CustomScanSelectDirectoriesButton = Key(nameof(ScanType), nameof(CustomScanSelectDirectoriesButton));
                /// <summary>
                /// The custom scan location items use this key, not the scan type screen itself,
                /// but it is kept in the ScanType group.
                /// </summary>
                public static readonly TrackingKey CustomScanRemoveDirectoryButton = Key(nameof(ScanType), nameof(CustomScanRemoveDirectoryButton));
            }

            public static class Quarantine
            {
                /// <summary>
                /// This group holds both the per-item actions and the whole-screen actions. Its
                /// DetailsButton gives Av.Quarantine.DetailsButton, which stays distinct from
                /// Av.ThreatsCard.DetailsButton because the group is part of the key.
                /// </summary>
                public static readonly TrackingKey AddFalsePositiveExclusionButton = Key(nameof(Quarantine), nameof(AddFalsePositiveExclusionButton));
                public static readonly TrackingKey DeleteItemButton = Key(nameof(Quarantine), nameof(DeleteItemButton));
                public static readonly TrackingKey DetailsButton = Key(nameof(Quarantine), nameof(DetailsButton));
                public static readonly TrackingKey IgnoreAllButton = Key(nameof(Quarantine), nameof(IgnoreAllButton));
                public static readonly TrackingKey DeleteAllButton = Key(nameof(Quarantine), nameof(DeleteAllButton));
                public static readonly TrackingKey BackButton = Key(nameof(Quarantine), nameof(BackButton));
            }

            public static class IgnoreThreatConfirmationDialog
            {
                public static readonly TrackingKey EditFalsePositiveExclusionCheckbox = Key(nameof(IgnoreThreatConfirmationDialog), nameof(EditFalsePositiveExclusionCheckbox));
                public static readonly TrackingKey IgnoreButton = Key(nameof(IgnoreThreatConfirmationDialog), nameof(IgnoreButton));
                public static readonly TrackingKey CancelButton = Key(nameof(IgnoreThreatConfirmationDialog), nameof(CancelButton));
            }

            public static class ReportFalsePositiveDialog
            {
                public static readonly TrackingKey MessageTextBox = Key(nameof(ReportFalsePositiveDialog), nameof(MessageTextBox));
                /// <summary>
                /// The dialog's ErrorMessage property uses this key, so it records a property value
                /// and not a button.
                /// </summary>
                public static readonly TrackingKey ErrorMessage = Key(nameof(ReportFalsePositiveDialog), nameof(ErrorMessage));
                public static readonly TrackingKey PrivacyPolicyButton = Key(nameof(ReportFalsePositiveDialog), nameof(PrivacyPolicyButton));
                public static readonly TrackingKey ReportButton = Key(nameof(ReportFalsePositiveDialog), nameof(ReportButton));
                public static readonly TrackingKey CancelButton = Key(nameof(ReportFalsePositiveDialog), nameof(CancelButton));
            }

            public static class ThreatDetailsDialog
            {
                public static readonly TrackingKey CloseButton = Key(nameof(ThreatDetailsDialog), nameof(CloseButton));
                public static readonly TrackingKey LearnMoreButton = Key(nameof(ThreatDetailsDialog), nameof(LearnMoreButton));
            }

            public static class IgnoredThreat
            {
                public static readonly TrackingKey UnignoreButton = Key(nameof(IgnoredThreat), nameof(UnignoreButton));
            }

            public static class IgnoredThreats
            {
                public static readonly TrackingKey BackButton = Key(nameof(IgnoredThreats), nameof(BackButton));
                public static readonly TrackingKey AddToWhitelistButton = Key(nameof(IgnoredThreats), nameof(AddToWhitelistButton));
                public static readonly TrackingKey DeleteAllButton = Key(nameof(IgnoredThreats), nameof(DeleteAllButton));
            }

            public static class Activity
            {
                public static readonly TrackingKey ClearAllButton = Key(nameof(Activity), nameof(ClearAllButton));
            }

            public static class AvDashboardCard
            {
                public static readonly TrackingKey OpenDetailsButton = Key(nameof(AvDashboardCard), nameof(OpenDetailsButton));
                public static readonly TrackingKey SettingsToggleControl = Key(nameof(AvDashboardCard), nameof(SettingsToggleControl));
            }

            public static class ScheduleScanSettings
            {
                public static readonly TrackingKey ScanFrequencyDropDown = Key(nameof(ScheduleScanSettings), nameof(ScanFrequencyDropDown));
                public static readonly TrackingKey ScanTimeDropDown = Key(nameof(ScheduleScanSettings), nameof(ScanTimeDropDown));
            }
        }
    }
}
