/*
 * Yields, one per MoveNext call, the tracking definitions for the AV client's view models, and
 * stops after a fixed, ordered set of 33. The integer state field carries progress between calls.
 * State 0 starts the sequence, each case from 0 to 32 builds one ViewModelTrackingDefinition into
 * current and stores the next case number, and case 33 ends it. Any other value, including -1,
 * makes every later call return false. Each definition starts from Tracking.For for one view model
 * interface and may set where its placement comes from (a fixed TrackingKey,
 * PresentationRegions.Main, the parent, or nothing), optional notes, and the commands or
 * properties whose use forwards to a handler on the shared Callbacks.Instance. Nothing is built
 * until the consumer enumerates that far.
 */
namespace Suite.Client.Av.Presentation
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Foundation.Composition;
    using Foundation.Sdk.Presentation.ViewModels.Tracking;
    using Foundation.Sdk.Presentation.ViewModels.Tracking.Fluent;
    using Suite.Client.Av.Presentation.ViewModels;
    using Suite.Client.Av.Presentation.ViewModels.Dialogs;
    using Suite.Client.Av.Presentation.ViewModels.Tabs;
    using Suite.Client.Av.Presentation.ViewModels.Usb;
    using Suite.Client.Presentation;
    using Tracking = Foundation.Sdk.Presentation.ViewModels.Tracking.Fluent.TrackingDefinition;

    internal sealed partial class AvPresentationTrackingDefinitions : IContainerScopeService, IDisposable
    {
        private sealed partial class DefinitionEnumerator : IEnumerable<ViewModelTrackingDefinition>, IEnumerable, IEnumerator<ViewModelTrackingDefinition>, IDisposable, IEnumerator
        {
            /// <summary>
            /// Returns true after building the next definition into current, and false once the
            /// sequence is used up or the state is outside 0 to 33. Every case sets state to -1
            /// before it builds. If Tracking.For, a cast, a builder call or Build throws, the
            /// enumerator is left at -1, and later calls fall to default and return false instead
            /// of retrying the same entry.
            /// </summary>
            bool IEnumerator.MoveNext()
            {
                // The state picks exactly one entry per call. No case falls through, so each call
                // builds at most one definition.
                switch (state)
                {
                    // This branch handles -1, which is set at the end or after a build that threw,
                    // and any value not listed as a case. Nothing is assigned to current here, so
                    // current keeps the last definition built.
                    default:
                        return false;
                    // Every yielding case follows the same three steps: set -1, assign current,
                    // then store the next case number. When inserting or removing an entry,
                    // renumber the following cases and next-state values so each stays one higher.
                    // A gap ends the sequence early through default, and a repeated number yields
                    // an entry twice.
                    case 0:
                        state = -1;
                        // The cast to PlacementTrackingBuilder exposes the placement methods on
                        // what Tracking.For returns. A fixed TrackingKey is attached, then three
                        // commands, each forwarded to its own callback on Callbacks.Instance,
                        // before Build produces the definition.
                        current = ((PlacementTrackingBuilder<IAvOnboardingViewModel, ViewModelTrackingBuilder<IAvOnboardingViewModel>>)Tracking.For<IAvOnboardingViewModel>())
                            .Placement((TrackingKey)"351654")
                            .WhenExecuted(viewModel => viewModel.StartScanCommand, Callbacks.Instance.OnboardingStartScan)
                            .WhenExecuted(viewModel => viewModel.ScheduleScanCommand, Callbacks.Instance.OnboardingScheduleScan)
                            .WhenExecuted(viewModel => viewModel.SkipCommand, Callbacks.Instance.OnboardingSkip)
                            .Build();
                        // The next case number is stored only after current is assigned. A
                        // consumer reading Current after this true result therefore sees the
                        // onboarding definition, and the next call resumes at case 1.
                        state = 1;
                        return true;
                    case 1:
                        state = -1;
                        // The same pattern as case 0 with its own key and a single command hook,
                        // GotItCommand.
                        current = ((PlacementTrackingBuilder<IAvOnboardingRealtimeViewModel, ViewModelTrackingBuilder<IAvOnboardingRealtimeViewModel>>)Tracking.For<IAvOnboardingRealtimeViewModel>())
                            .Placement((TrackingKey)"351636")
                            .WhenExecuted(viewModel => viewModel.GotItCommand, Callbacks.Instance.OnboardingRealtimeGotIt)
                            .Build();
                        state = 2;
                        return true;
                    case 2:
                        state = -1;
                        // PlacementFromRegion takes the placement from PresentationRegions.Main
                        // rather than a literal key. Cases 2 through 6, 11 and 12 all use the same
                        // region.
                        current = ((PlacementTrackingBuilder<IAvMenuButtonViewModel, ViewModelTrackingBuilder<IAvMenuButtonViewModel>>)Tracking.For<IAvMenuButtonViewModel>())
                            .PlacementFromRegion(PresentationRegions.Main)
                            .WhenExecuted(viewModel => viewModel.Command, Callbacks.Instance.AvMenuButtonCommand)
                            .Build();
                        state = 3;
                        return true;
                    case 3:
                        state = -1;
                        // This definition carries a placement only, with no command or property
                        // handlers. The recover files and USB manager view models follow the same
                        // pattern, as do the quick scan, full scan, schedule scan and USB feature,
                        // whitelist and add-to-whitelist view models, which use keys instead.
                        current = ((PlacementTrackingBuilder<IAvSettingsViewModel, ViewModelTrackingBuilder<IAvSettingsViewModel>>)Tracking.For<IAvSettingsViewModel>())
                            .PlacementFromRegion(PresentationRegions.Main)
                            .Build();
                        state = 4;
                        return true;
                    case 4:
                        state = -1;
                        // This is a placement-only entry. Its menu button counterpart in the next
                        // case adds the command hook.
                        current = ((PlacementTrackingBuilder<IAvRecoverFilesViewModel, ViewModelTrackingBuilder<IAvRecoverFilesViewModel>>)Tracking.For<IAvRecoverFilesViewModel>())
                            .PlacementFromRegion(PresentationRegions.Main)
                            .Build();
                        state = 5;
                        return true;
                    case 5:
                        state = -1;
                        // The menu button entries in cases 2, 5, 6 and 12 each hook the button's
                        // single Command property to a distinct callback.
                        current = ((PlacementTrackingBuilder<IAvRecoverFilesMenuButtonViewModel, ViewModelTrackingBuilder<IAvRecoverFilesMenuButtonViewModel>>)Tracking.For<IAvRecoverFilesMenuButtonViewModel>())
                            .PlacementFromRegion(PresentationRegions.Main)
                            .WhenExecuted(viewModel => viewModel.Command, Callbacks.Instance.RecoverFilesMenuButtonCommand)
                            .Build();
                        state = 6;
                        return true;
                    case 6:
                        state = -1;
                        // Same shape as the other menu buttons: Main region placement plus one
                        // Command handler.
                        current = ((PlacementTrackingBuilder<IAvSettingsMenuButtonViewModel, ViewModelTrackingBuilder<IAvSettingsMenuButtonViewModel>>)Tracking.For<IAvSettingsMenuButtonViewModel>())
                            .PlacementFromRegion(PresentationRegions.Main)
                            .WhenExecuted(viewModel => viewModel.Command, Callbacks.Instance.SettingsMenuButtonCommand)
                            .Build();
                        state = 7;
                        return true;
                    case 7:
                        state = -1;
                        // WhenPropertySet attaches the callback to the IsEnabled property being
                        // set, instead of to a command being executed.
                        current = ((PlacementTrackingBuilder<IReadyToScanViewModel, ViewModelTrackingBuilder<IReadyToScanViewModel>>)Tracking.For<IReadyToScanViewModel>())
                            .Placement((TrackingKey)"351653")
                            .WhenPropertySet(viewModel => viewModel.IsEnabled, Callbacks.Instance.ReadyToScanIsEnabled)
                            .Build();
                        state = 8;
                        return true;
                    case 8:
                        state = -1;
                        // This is a key-only entry with no handlers. Keep the key literal as
                        // written, since the cast to TrackingKey is the only link to the
                        // placement.
                        current = ((PlacementTrackingBuilder<IQuickScanViewModel, ViewModelTrackingBuilder<IQuickScanViewModel>>)Tracking.For<IQuickScanViewModel>())
                            .Placement((TrackingKey)"351639")
                            .Build();
                        state = 9;
                        return true;
                    case 9:
                        state = -1;
                        // A key-only definition, the same shape as the quick scan entry before it.
                        current = ((PlacementTrackingBuilder<IFullScanViewModel, ViewModelTrackingBuilder<IFullScanViewModel>>)Tracking.For<IFullScanViewModel>())
                            .Placement((TrackingKey)"351647")
                            .Build();
                        state = 10;
                        return true;
                    case 10:
                        state = -1;
                        // The key given here is also given to the onboarding view model in case 0,
                        // so keys are not unique per entry. 351536, 351570 and 351509 likewise
                        // each appear in two entries.
                        current = ((PlacementTrackingBuilder<IScheduleScanViewModel, ViewModelTrackingBuilder<IScheduleScanViewModel>>)Tracking.For<IScheduleScanViewModel>())
                            .Placement((TrackingKey)"351654")
                            .Build();
                        state = 11;
                        return true;
                    case 11:
                        state = -1;
                        // Placement comes from the Main region with no handlers. The menu button
                        // for the same view model follows in case 12.
                        current = ((PlacementTrackingBuilder<IUsbManagerViewModel, ViewModelTrackingBuilder<IUsbManagerViewModel>>)Tracking.For<IUsbManagerViewModel>())
                            .PlacementFromRegion(PresentationRegions.Main)
                            .Build();
                        state = 12;
                        return true;
                    case 12:
                        state = -1;
                        // One Command handler on top of the Main region placement.
                        current = ((PlacementTrackingBuilder<IUsbManagerMenuButtonViewModel, ViewModelTrackingBuilder<IUsbManagerMenuButtonViewModel>>)Tracking.For<IUsbManagerMenuButtonViewModel>())
                            .PlacementFromRegion(PresentationRegions.Main)
                            .WhenExecuted(viewModel => viewModel.Command, Callbacks.Instance.UsbManagerMenuButtonCommand)
                            .Build();
                        state = 13;
                        return true;
                    case 13:
                        state = -1;
                        // Cases 13 to 15 are key-only USB entries. Their keys are repeated later
                        // by the ignored threats and quarantine entries.
                        current = ((PlacementTrackingBuilder<IUsbFeaturesViewModel, ViewModelTrackingBuilder<IUsbFeaturesViewModel>>)Tracking.For<IUsbFeaturesViewModel>())
                            .Placement((TrackingKey)"351506")
                            .Build();
                        state = 14;
                        return true;
                    case 14:
                        state = -1;
                        // A key-only definition. The same key is used again for
                        // IIgnoredThreatsViewModel in case 28.
                        current = ((PlacementTrackingBuilder<IUsbAddToWhitelistViewModel, ViewModelTrackingBuilder<IUsbAddToWhitelistViewModel>>)Tracking.For<IUsbAddToWhitelistViewModel>())
                            .Placement((TrackingKey)"351536")
                            .Build();
                        state = 15;
                        return true;
                    case 15:
                        state = -1;
                        // A key-only definition. The same key is used again for
                        // IQuarantineViewModel in case 29.
                        current = ((PlacementTrackingBuilder<IUsbWhitelistViewModel, ViewModelTrackingBuilder<IUsbWhitelistViewModel>>)Tracking.For<IUsbWhitelistViewModel>())
                            .Placement((TrackingKey)"351570")
                            .Build();
                        state = 16;
                        return true;
                    case 16:
                        state = -1;
                        // There is no cast and no placement call, so the builder from Tracking.For
                        // goes straight to WhenExecuted. The threats card and scan type card
                        // definitions therefore set no placement of their own.
                        current = Tracking.For<IThreatsCardViewModel>()
                            .WhenExecuted(viewModel => viewModel.InfoCommand, Callbacks.Instance.ThreatsCardInfo)
                            .WhenExecuted(viewModel => viewModel.OpenCommand, Callbacks.Instance.ThreatsCardOpen)
                            .Build();
                        state = 17;
                        return true;
                    case 17:
                        state = -1;
                        // Same shape as the threats card: InfoCommand and OpenCommand hooks with
                        // no placement.
                        current = Tracking.For<IScanTypeCardViewModel>()
                            .WhenExecuted(viewModel => viewModel.InfoCommand, Callbacks.Instance.ScanTypeCardInfo)
                            .WhenExecuted(viewModel => viewModel.OpenCommand, Callbacks.Instance.ScanTypeCardOpen)
                            .Build();
                        state = 18;
                        return true;
                    case 18:
                        state = -1;
                        // A fixed key plus three handlers, one each for the resume, pause and stop
                        // commands.
                        current = ((PlacementTrackingBuilder<IScanProgressViewModel, ViewModelTrackingBuilder<IScanProgressViewModel>>)Tracking.For<IScanProgressViewModel>())
                            .Placement((TrackingKey)"351322")
                            .WhenExecuted(viewModel => viewModel.ResumeCommand, Callbacks.Instance.ScanProgressResume)
                            .WhenExecuted(viewModel => viewModel.PauseCommand, Callbacks.Instance.ScanProgressPause)
                            .WhenExecuted(viewModel => viewModel.StopCommand, Callbacks.Instance.ScanProgressStop)
                            .Build();
                        state = 19;
                        return true;
                    case 19:
                        state = -1;
                        // The result of Placement is cast to NotesTrackingBuilder to reach Notes.
                        // Here Notes receives the literal 0 rather than a callback, unlike the
                        // other notes entries, which pass a member of Callbacks.Instance.
                        // Placement has to come first because the notes cast is applied to its
                        // result.
                        current = ((NotesTrackingBuilder<IScanResultNoThreatsViewModel, ViewModelTrackingBuilder<IScanResultNoThreatsViewModel>>)((PlacementTrackingBuilder<IScanResultNoThreatsViewModel, ViewModelTrackingBuilder<IScanResultNoThreatsViewModel>>)Tracking.For<IScanResultNoThreatsViewModel>())
                                .Placement((TrackingKey)"351523"))
                            .Notes(0)
                            .WhenExecuted(viewModel => viewModel.DoneCommand, Callbacks.Instance.ScanResultNoThreatsDone)
                            .Build();
                        state = 20;
                        return true;
                    case 20:
                        state = -1;
                        // Placement, then notes from ScanResultThreatsNotes, then three command
                        // hooks for ignore all, delete all and back.
                        current = ((NotesTrackingBuilder<IScanResultThreatsViewModel, ViewModelTrackingBuilder<IScanResultThreatsViewModel>>)((PlacementTrackingBuilder<IScanResultThreatsViewModel, ViewModelTrackingBuilder<IScanResultThreatsViewModel>>)Tracking.For<IScanResultThreatsViewModel>())
                                .Placement((TrackingKey)"351509"))
                            .Notes(Callbacks.Instance.ScanResultThreatsNotes)
                            .WhenExecuted(viewModel => viewModel.IgnoreAllCommand, Callbacks.Instance.ScanResultThreatsIgnoreAll)
                            .WhenExecuted(viewModel => viewModel.DeleteAllCommand, Callbacks.Instance.ScanResultThreatsDeleteAll)
                            .WhenExecuted(viewModel => viewModel.BackCommand, Callbacks.Instance.ScanResultThreatsBack)
                            .Build();
                        state = 21;
                        return true;
                    case 21:
                        state = -1;
                        // This is the only notes entry that also hooks a property. Changes to
                        // ScanType go to ScanTypeScanType alongside two command handlers.
                        current = ((NotesTrackingBuilder<IScanTypeViewModel, ViewModelTrackingBuilder<IScanTypeViewModel>>)((PlacementTrackingBuilder<IScanTypeViewModel, ViewModelTrackingBuilder<IScanTypeViewModel>>)Tracking.For<IScanTypeViewModel>())
                                .Placement((TrackingKey)"351574"))
                            .Notes(Callbacks.Instance.ScanTypeNotes)
                            .WhenExecuted(viewModel => viewModel.BackCommand, Callbacks.Instance.ScanTypeBack)
                            .WhenExecuted(viewModel => viewModel.AddCustomScanLocationCommand, Callbacks.Instance.ScanTypeAddCustomScanLocation)
                            .WhenPropertySet(viewModel => viewModel.ScanType, Callbacks.Instance.ScanTypeScanType)
                            .Build();
                        state = 22;
                        return true;
                    case 22:
                        state = -1;
                        // PlacementFromParent takes the placement from the parent instead of a key
                        // or region. It is used here for list items and in the dashboard card and
                        // schedule settings content entries.
                        current = ((PlacementTrackingBuilder<ICustomScanLocationItemViewModel, ViewModelTrackingBuilder<ICustomScanLocationItemViewModel>>)Tracking.For<ICustomScanLocationItemViewModel>())
                            .PlacementFromParent()
                            .WhenExecuted(viewModel => viewModel.DeleteCommand, Callbacks.Instance.CustomScanLocationItemDelete)
                            .Build();
                        state = 23;
                        return true;
                    case 23:
                        state = -1;
                        // A parent-derived placement plus three per-item command hooks: ignore,
                        // delete and details.
                        current = ((PlacementTrackingBuilder<IQuarantineItemViewModel, ViewModelTrackingBuilder<IQuarantineItemViewModel>>)Tracking.For<IQuarantineItemViewModel>())
                            .PlacementFromParent()
                            .WhenExecuted(viewModel => viewModel.IgnoreCommand, Callbacks.Instance.QuarantineItemIgnore)
                            .WhenExecuted(viewModel => viewModel.DeleteCommand, Callbacks.Instance.QuarantineItemDelete)
                            .WhenExecuted(viewModel => viewModel.DetailsCommand, Callbacks.Instance.QuarantineItemDetails)
                            .Build();
                        state = 24;
                        return true;
                    case 24:
                        state = -1;
                        // A property hook on ReportFalsePositive is registered before the confirm
                        // and cancel command hooks, all on one fixed key.
                        current = ((PlacementTrackingBuilder<IIgnoreThreatConfirmationDialogViewModel, ViewModelTrackingBuilder<IIgnoreThreatConfirmationDialogViewModel>>)Tracking.For<IIgnoreThreatConfirmationDialogViewModel>())
                            .Placement((TrackingKey)"351677")
                            .WhenPropertySet(viewModel => viewModel.ReportFalsePositive, Callbacks.Instance.IgnoreThreatConfirmationReportFalsePositive)
                            .WhenExecuted(viewModel => viewModel.ConfirmCommand, Callbacks.Instance.IgnoreThreatConfirmationConfirm)
                            .WhenExecuted(viewModel => viewModel.CancelCommand, Callbacks.Instance.IgnoreThreatConfirmationCancel)
                            .Build();
                        state = 25;
                        return true;
                    case 25:
                        state = -1;
                        // This entry has the most hooks, five in all: two property setters,
                        // UserNote and ErrorMessage, and three commands.
                        current = ((PlacementTrackingBuilder<IReportFalsePositiveDialogViewModel, ViewModelTrackingBuilder<IReportFalsePositiveDialogViewModel>>)Tracking.For<IReportFalsePositiveDialogViewModel>())
                            .Placement((TrackingKey)"351646")
                            .WhenPropertySet(viewModel => viewModel.UserNote, Callbacks.Instance.ReportFalsePositiveUserNote)
                            .WhenPropertySet(viewModel => viewModel.ErrorMessage, Callbacks.Instance.ReportFalsePositiveErrorMessage)
                            .WhenExecuted(viewModel => viewModel.PrivacyPolicyCommand, Callbacks.Instance.ReportFalsePositivePrivacyPolicy)
                            .WhenExecuted(viewModel => viewModel.ReportCommand, Callbacks.Instance.ReportFalsePositiveReport)
                            .WhenExecuted(viewModel => viewModel.CancelCommand, Callbacks.Instance.ReportFalsePositiveCancel)
                            .Build();
                        state = 26;
                        return true;
                    case 26:
                        state = -1;
                        // Notes come from ThreatDetailsNotes, with OK and learn-more command hooks
                        // after them.
                        current = ((NotesTrackingBuilder<IThreatDetailsDialogViewModel, ViewModelTrackingBuilder<IThreatDetailsDialogViewModel>>)((PlacementTrackingBuilder<IThreatDetailsDialogViewModel, ViewModelTrackingBuilder<IThreatDetailsDialogViewModel>>)Tracking.For<IThreatDetailsDialogViewModel>())
                                .Placement((TrackingKey)"351619"))
                            .Notes(Callbacks.Instance.ThreatDetailsNotes)
                            .WhenExecuted(viewModel => viewModel.OkCommand, Callbacks.Instance.ThreatDetailsOk)
                            .WhenExecuted(viewModel => viewModel.LearnMoreCommand, Callbacks.Instance.ThreatDetailsLearnMore)
                            .Build();
                        state = 27;
                        return true;
                    case 27:
                        state = -1;
                        // Parent-derived placement with a single UnignoreCommand hook.
                        current = ((PlacementTrackingBuilder<IIgnoredThreatItemViewModel, ViewModelTrackingBuilder<IIgnoredThreatItemViewModel>>)Tracking.For<IIgnoredThreatItemViewModel>())
                            .PlacementFromParent()
                            .WhenExecuted(viewModel => viewModel.UnignoreCommand, Callbacks.Instance.IgnoredThreatItemUnignore)
                            .Build();
                        state = 28;
                        return true;
                    case 28:
                        state = -1;
                        // Placement, then IgnoredThreatsNotes, then three command hooks. The key
                        // is the one already used by the whitelist-adding entry in case 14.
                        current = ((NotesTrackingBuilder<IIgnoredThreatsViewModel, ViewModelTrackingBuilder<IIgnoredThreatsViewModel>>)((PlacementTrackingBuilder<IIgnoredThreatsViewModel, ViewModelTrackingBuilder<IIgnoredThreatsViewModel>>)Tracking.For<IIgnoredThreatsViewModel>())
                                .Placement((TrackingKey)"351536"))
                            .Notes(Callbacks.Instance.IgnoredThreatsNotes)
                            .WhenExecuted(viewModel => viewModel.BackCommand, Callbacks.Instance.IgnoredThreatsBack)
                            .WhenExecuted(viewModel => viewModel.AddToWhitelistCommand, Callbacks.Instance.IgnoredThreatsAddToWhitelist)
                            .WhenExecuted(viewModel => viewModel.DeleteAllIgnoredCommand, Callbacks.Instance.IgnoredThreatsDeleteAllIgnored)
                            .Build();
                        state = 29;
                        return true;
                    case 29:
                        state = -1;
                        // Same shape as the threat results entry: notes plus ignore all, delete
                        // all and back. The key is shared with IUsbWhitelistViewModel in case 15.
                        current = ((NotesTrackingBuilder<IQuarantineViewModel, ViewModelTrackingBuilder<IQuarantineViewModel>>)((PlacementTrackingBuilder<IQuarantineViewModel, ViewModelTrackingBuilder<IQuarantineViewModel>>)Tracking.For<IQuarantineViewModel>())
                                .Placement((TrackingKey)"351570"))
                            .Notes(Callbacks.Instance.QuarantineNotes)
                            .WhenExecuted(viewModel => viewModel.IgnoreAllCommand, Callbacks.Instance.QuarantineIgnoreAll)
                            .WhenExecuted(viewModel => viewModel.DeleteAllCommand, Callbacks.Instance.QuarantineDeleteAll)
                            .WhenExecuted(viewModel => viewModel.BackCommand, Callbacks.Instance.QuarantineBack)
                            .Build();
                        state = 30;
                        return true;
                    case 30:
                        state = -1;
                        // Notes come from ActivityNotes, with one command hook, ClearAllCommand.
                        // The key is shared with the threat results entry in case 20.
                        current = ((NotesTrackingBuilder<IActivityViewModel, ViewModelTrackingBuilder<IActivityViewModel>>)((PlacementTrackingBuilder<IActivityViewModel, ViewModelTrackingBuilder<IActivityViewModel>>)Tracking.For<IActivityViewModel>())
                                .Placement((TrackingKey)"351509"))
                            .Notes(Callbacks.Instance.ActivityNotes)
                            .WhenExecuted(viewModel => viewModel.ClearAllCommand, Callbacks.Instance.ActivityClearAll)
                            .Build();
                        state = 31;
                        return true;
                    case 31:
                        state = -1;
                        // Parent-derived placement combining a command hook, OpenDetailsCommand,
                        // and a property hook, IsEnabled.
                        current = ((PlacementTrackingBuilder<IAvDashboardCardViewModel, ViewModelTrackingBuilder<IAvDashboardCardViewModel>>)Tracking.For<IAvDashboardCardViewModel>())
                            .PlacementFromParent()
                            .WhenExecuted(viewModel => viewModel.OpenDetailsCommand, Callbacks.Instance.DashboardCardOpenDetails)
                            .WhenPropertySet(viewModel => viewModel.IsEnabled, Callbacks.Instance.DashboardCardIsEnabled)
                            .Build();
                        state = 32;
                        return true;
                    case 32:
                        state = -1;
                        // The last yielding entry: parent-derived placement with property hooks on
                        // SelectedOption and SelectedTime and no command hooks.
                        current = ((PlacementTrackingBuilder<IScheduleScanSettingsContentViewModel, ViewModelTrackingBuilder<IScheduleScanSettingsContentViewModel>>)Tracking.For<IScheduleScanSettingsContentViewModel>())
                            .PlacementFromParent()
                            .WhenPropertySet(viewModel => viewModel.SelectedOption, Callbacks.Instance.ScheduleScanSettingsSelectedOption)
                            .WhenPropertySet(viewModel => viewModel.SelectedTime, Callbacks.Instance.ScheduleScanSettingsSelectedTime)
                            .Build();
                        state = 33;
                        return true;
                    // Case 33 is reached only after the 33rd definition, from case 32, has been
                    // returned. It sets -1 and returns false, so every later call goes to default.
                    case 33:
                        state = -1;
                        return false;
                }
            }
        }
    }
}
