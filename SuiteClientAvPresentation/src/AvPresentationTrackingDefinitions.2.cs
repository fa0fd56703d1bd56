/*
 * Pairs user actions on the antivirus screens with tracking labels, and constructs a stub for each
 * feature id that usage reports can use. The constructor runs one long fluent chain that keys each
 * entry by a view-model interface and a page-element type, gives it a LabelId, and in some cases
 * adds a note computed from the view model's state. Setup, the IContainerScopeService member, then
 * builds one FeatureUsageStub per id in a fixed list, all through a single throwaway local. The
 * class is marked with SingletonExport for the composition container, and also implements
 * IDisposable.
 */
using System;
using System.Globalization;
using Suite.Client.Av.Presentation.ViewModels;
using Suite.Client.Av.Presentation.ViewModels.Dialogs;
using Suite.Client.Av.Presentation.ViewModels.Usb;
using Suite.Client.Presentation.Tracking;
using Suite.Common.Av;
using Suite.Common.Av.Scan;
using Foundation.Composition;
using Foundation.Sdk.Presentation.ViewModels.Tracking;

namespace Suite.Client.Av.Presentation
{
    [SingletonExport]
    internal sealed partial class AvPresentationTrackingDefinitions : IContainerScopeService, IDisposable
    {
        /// <summary>
        /// Each For&lt;TViewModel, TElement&gt;() call opens an entry keyed by a view-model
        /// interface and a page-element type. The Action or Property call after it configures that
        /// entry through a nested builder, whose own Action sets the LabelId and whose optional
        /// Notes lambda turns view-model state into note text. The same interface and element pair
        /// may appear many times, once per label; for example IHelpCardViewModel with
        /// HelpPageElement is repeated for each help link. The value the chain returns is
        /// discarded, and nothing in this class keeps a reference to it.
        /// </summary>
        public AvPresentationTrackingDefinitions()
        {
            // Notes lambdas decide the recorded text. A DevicesForRestore count of 12 becomes
            // "12", formatted with the invariant culture so the text does not depend on the
            // current culture. A history search string without a meaningful value is sent as the
            // literal four-letter text "null", not as a null reference. Quarantine items send
            // their Name. The scan-type Property entry maps its value with a switch: Quick to
            // QuickScan, Full to FullScan, Targeted to CustomScan and Removable to
            // RemovableMediaScan. Any other value throws ArgumentOutOfRangeException, so a new
            // OnDemandScanType member needs its own case there.
            FeatureUsageDefinitionBuilder.Configure()
                .For<IMyQuarantineCardViewModel, MyQuarantinePageElement>()
                    .Action(builder => builder
                        .Action(LabelId.RestoreForDevicesSilentlyClick)
                        .Notes(vm => vm.DevicesForRestore.Count.ToString(CultureInfo.InvariantCulture)))
                .For<IMyQuarantineCardViewModel, MyQuarantinePageElement>()
                    .Action(builder => builder.Action(LabelId.DeleteItemsSilentlyClick))
                .For<IMyQuarantineCardViewModel, MyQuarantinePageElement>()
                    .Action(builder => builder.Action(LabelId.ManageExclusionsSilentlyClick))

                .For<ISettingsPageViewModel, SettingsPageElement>()
                    .Action(builder => builder.Action(LabelId.GetSettingsSilentlyClick))
                .For<ISettingsPageViewModel, SettingsPageElement>()
                    .Action(builder => builder.Action(LabelId.SetSettingsSilentlyClick))
                .For<ISettingsPageViewModel, SettingsPageElement>()
                    .Action(builder => builder.Action(LabelId.ChangeHistorySavePolicy))

                .For<IHistoryCardViewModel, HistoryPageElement>()
                    .Action(builder => builder.Action(LabelId.ClearAll))
                .For<IHistoryCardViewModel, HistoryPageElement>()
                    .Action(builder => builder.Action(LabelId.Sort).Notes(vm => vm.SearchString.HasMeaningfulValue ? vm.SearchString : "null"))
                .For<IHistoryCardViewModel, HistoryPageElement>()
                    .Action(builder => builder.Action(LabelId.Filter).Notes(vm => vm.FilterType.ToString()))
                .For<IHistoryCardViewModel, HistoryPageElement>()
                    .Action(builder => builder.Action(LabelId.Search).Notes(vm => vm.SearchString.HasMeaningfulValue ? vm.SearchString : "null"))

                .For<IScanProgressDeviceButtonViewModel, ScanPageElement>()
                    .Action(builder => builder.Action(LabelId.DisableDeviceControlClick))

                .For<IUsbManagerMenuButtonViewModel, MouseClickPageElement.ManageDeviceControls>()
                    .Action(builder => builder.Action(LabelId.OpenDeviceControlManager))

                .For<IHelpCardViewModel, HelpPageElement>()
                    .Action(builder => builder.Action(LabelId.UserGuideClick))
                .For<IHelpCardViewModel, HelpPageElement>()
                    .Action(builder => builder.Action(LabelId.QuickStartTourClick))
                .For<IHelpCardViewModel, HelpPageElement>()
                    .Action(builder => builder.Action(LabelId.VideoClick))
                .For<IHelpCardViewModel, HelpPageElement>()
                    .Action(builder => builder.Action(LabelId.TechnicalSupportClick))
                .For<IHelpCardViewModel, HelpPageElement>()
                    .Action(builder => builder.Action(LabelId.ManageYourUserAccountClick))
                .For<IHelpCardViewModel, HelpPageElement>()
                    .Action(builder => builder.Action(LabelId.ManageLicenseClick))
                .For<IHelpCardViewModel, HelpPageElement>()
                    .Action(builder => builder.Action(LabelId.ContactUsClick))
                .For<IHelpCardViewModel, HelpPageElement>()
                    .Action(builder => builder.Action(LabelId.ReleaseNotesClick))

                .For<IWarnReplaceCardViewModel, WarnReplacePageElement>()
                    .Action(builder => builder.Action(LabelId.ClickWarn))
                .For<IWarnReplaceCardViewModel, WarnReplacePageElement>()
                    .Action(builder => builder.Action(LabelId.DoNotWarnClick))
                .For<IWarnReplaceCardViewModel, WarnReplacePageElement>()
                    .Action(builder => builder.Action(LabelId.SettingsClick))

                .For<IThreatsCardViewModel, ThreatScanPageElement>()
                    .Action(builder => builder.Action(LabelId.ScanNowThreatsClick))
                .For<IThreatsCardViewModel, ThreatScanPageElement>()
                    .Action(builder => builder.Action(LabelId.SettingsThreatsClick))

                .For<IScanTypeCardViewModel, ScanTypeScanPageElement>()
                    .Action(builder => builder.Action(LabelId.ScanNowScanTypeClick))
                .For<IScanTypeCardViewModel, ScanTypeScanPageElement>()
                    .Action(builder => builder.Action(LabelId.SettingsScanTypeClick))
                .For<IScanTypeViewModel, ScanTypeScanPageElement>()
                    .Property(
                        builder => builder
                            .Action(value => value switch
                            {
                                OnDemandScanType.Quick => LabelId.QuickScan,
                                OnDemandScanType.Full => LabelId.FullScan,
                                OnDemandScanType.Targeted => LabelId.CustomScan,
                                OnDemandScanType.Removable => LabelId.RemovableMediaScan,
                                _ => throw new ArgumentOutOfRangeException(nameof(value))
                            }))
                .For<IScanTypeViewModel, ScanTypeScanPageElement>()
                    .Action(builder => builder.Action(LabelId.AddLocation))
                .For<IScanTypeViewModel, ScanTypeScanPageElement>()
                    .Action(builder => builder.Action(LabelId.SelectLocations))
                .For<IScanTypeViewModel, ScanTypeScanPageElement>()
                    .Action(builder => builder.Action(LabelId.AddDevice)).Notes(vm => vm.CustomScanLocations.Count.ToString(CultureInfo.InvariantCulture))
                .For<ICustomScanLocationItemViewModel, ScanTypeScanPageElement>()
                    .Action(builder => builder.Action(LabelId.RemoveLocation))

                .For<IScanProgressViewModel, ScanProgressScanPageElement>()
                    .Action(builder => builder.Action(LabelId.PauseScanAutomatically))
                .For<IScanProgressViewModel, ScanProgressScanPageElement>()
                    .Action(builder => builder.Action(LabelId.PauseScanSilentlyClick))
                .For<IScanProgressViewModel, ScanProgressScanPageElement>()
                    .Action(builder => builder.Action(LabelId.ResumeScanAutomatically))
                .For<IScanProgressViewModel, ScanProgressScanPageElement>()
                    .Action(builder => builder.Action(LabelId.ResumeScanSilentlyClick))

                .For<IScanResultNoThreatsViewModel, ThreatScanPageElement>()
                    .Action(builder => builder.Action(LabelId.CloseNoThreatsClick))

                .For<IScanResultThreatsViewModel, ThreatsFoundScanPageElement>()
                    .Action(builder => builder.Action(LabelId.ThreatsAutomatically)).Notes(vm => vm.Threats.Count.ToString(CultureInfo.InvariantCulture))
                .For<IScanResultThreatsViewModel, ThreatsFoundScanPageElement>()
                    .Action(builder => builder.Action(LabelId.ViewThreatListClick))
                .For<IScanResultThreatsViewModel, ThreatsFoundScanPageElement>()
                    .Action(builder => builder.Action(LabelId.RemoveThreatsClick))
                .For<IScanResultThreatsViewModel, ThreatsFoundScanPageElement>()
                    .Action(builder => builder.Action(LabelId.CloseThreatsClick))

                .For<IQuarantineItemViewModel, ThreatsRemovedScanPageElement>()
                    .Action(builder => builder
                        .Action(LabelId.RestoreThreatsClick)
                        .Notes(vm => vm.Name))
                .For<IQuarantineItemViewModel, ThreatsRemovedScanPageElement>()
                    .Action(builder => builder
                            .Action(LabelId.DeleteThreatClick)
                            .Notes(vm => vm.Name))
                .For<IQuarantineItemViewModel, ThreatsRemovedScanPageElement>()
                    .Action(builder => builder
                        .Action(LabelId.ReportFalsePositiveClick)
                        .Notes(vm => vm.Name))

                .For<IIgnoreThreatConfirmationDialogViewModel, ThreatsFoundDialog>()
                    .Property(builder => builder
                            .Action(LabelId.ErrorReportingCheckBoxClick)
                            .Notes(vm => vm.ReportFalsePositive))
                .For<IIgnoreThreatConfirmationDialogViewModel, ThreatsFoundDialog>()
                    .Action(builder => builder.Action(LabelId.OkClick))
                .For<IIgnoreThreatConfirmationDialogViewModel, ThreatsFoundDialog>()
                    .Action(builder => builder.Action(LabelId.CancelClick))

                .For<IReportFalsePositiveDialogViewModel, ThreatsFoundDialog>()
                    .Property(builder => builder
                            .Action(LabelId.DescriptionTextBoxClick)
                            .Notes(vm => vm.UserNote))
                .For<IReportFalsePositiveDialogViewModel, ThreatsFoundDialog>()
                    .Property(builder => builder
                            .Action(LabelId.EmailTextBoxClick)
                            .Notes(vm => vm.UserEmail))
                .For<IReportFalsePositiveDialogViewModel, ThreatsFoundDialog>()
                    .Action(builder => builder.Action(LabelId.OkClick))

                .For<INavigationPanelViewModel, NavigationPageElement.DashboardButton>()
                    .Action(builder => builder.Action(LabelId.AvSettingsSilentlyClick))
                .For<INavigationPanelViewModel, NavigationPageElement.DashboardButton>()
                    .Action(builder => builder.Action(LabelId.ScheduledScansSilentlyClick))
                .For<INavigationPanelViewModel, NavigationPageElement.DashboardButton>()
                    .Action(builder => builder.Action(LabelId.GeneralLinksSilentlyClick))
                .For<INavigationPanelViewModel, NavigationPageElement.DashboardButton>()
                    .Action(builder => builder.Action(LabelId.HelpSilentlyClick))
                .For<INavigationPanelViewModel, NavigationPageElement.DashboardButton>()
                    .Action(builder => builder.Action(LabelId.HistorySilentlyClick))
                .For<INavigationPanelViewModel, NavigationPageElement.DashboardButton>()
                    .Action(builder => builder.Action(LabelId.MyQuarantineSilentlyClick))
                .For<INavigationPanelViewModel, NavigationPageElement.DashboardButton>()
                    .Action(builder => builder.Action(LabelId.ScanSilentlyClick))
                .For<INavigationPanelViewModel, NavigationPageElement.DashboardButton>()
                    .Action(builder => builder.Action(LabelId.WhatsNewSilentlyClick))
                .For<INavigationPanelViewModel, NavigationPageElement.DashboardButton>()
                    .Action(builder => builder.Action(LabelId.AntivirusOverviewSilentlyClick))

                .For<INavigationPanelViewModel, NavigationPageElement.QuickLinksButton>()
                    .Action(builder => builder.Action(LabelId.SuiteCheckupClick))
                .For<INavigationPanelViewModel, NavigationPageElement.QuickLinksButton>()
                    .Action(builder => builder.Action(LabelId.YourAccountClick))
                .For<INavigationPanelViewModel, NavigationPageElement.QuickLinksButton>()
                    .Action(builder => builder.Action(LabelId.PreferencesClick))
                .For<INavigationPanelViewModel, NavigationPageElement.QuickLinksButton>()
                    .Action(builder => builder.Action(LabelId.SupportClick))
                .For<INavigationPanelViewModel, NavigationPageElement.QuickLinksButton>()
                    .Action(builder => builder.Action(LabelId.ManageOrBuyClick))
                .For<INavigationPanelViewModel, NavigationPageElement.QuickLinksButton>()
                    .Action(builder => builder.Action(LabelId.HilightedNavigationClick))
                .For<INavigationPanelViewModel, NavigationPageElement.QuickLinksButton>()
                    .Action(builder => builder.Action(LabelId.UploadSampleSilentlyClick))

                .For<IQuickStartTourViewModel, QuickStartTourPageElement>()
                    .Action(builder => builder.Action(LabelId.ConfigureScanLocationsClick))
                .For<IQuickStartTourViewModel, QuickStartTourPageElement>()
                    .Action(builder => builder.Action(LabelId.CloseClick))

                .For<IUploadSampleViewModel, UploadSamplePageElement>()
                    .Action(builder => builder.Action(LabelId.UploadSampleUploadClick))
                .For<IUploadSampleViewModel, UploadSamplePageElement>()
                    .Action(builder => builder.Action(LabelId.UploadSampleEmailTextChanged))
                .For<IUploadSampleViewModel, UploadSamplePageElement>()
                    .Action(builder => builder.Action(LabelId.UploadSampleDescriptionTextChanged))
                .For<IUploadSampleViewModel, UploadSamplePageElement>()
                    .Action(builder => builder.Action(LabelId.UploadSampleChooseFileCancel))
                .For<IUploadSampleViewModel, UploadSamplePageElement>()
                    .Action(builder => builder.Action(LabelId.UploadSampleSendAnotherFileClick))
                .For<IUploadSampleViewModel, UploadSamplePageElement>()
                    .Action(builder => builder.Action(LabelId.UploadSampleSendAnotherFileClick));
        }

        #region -- IContainerScopeService Members --

        void IContainerScopeService.Setup(ICompositionContainer _)
        {
            // ReSharper disable once UnusedVariable
            var ignored = new FeatureUsageStub(FeatureId.AvHistory);
            // Three more AvHistory ids follow the plain AvHistory stub built in the declaration
            // above, for search, filter type and sort value.
            ignored = new FeatureUsageStub(FeatureId.AvHistorySearch);
            ignored = new FeatureUsageStub(FeatureId.AvHistoryFilterType);
            ignored = new FeatureUsageStub(FeatureId.AvHistorySortValue);
            // Four AvMyQuarantine ids: the base id, then restore, delete and add-exclusion.
            ignored = new FeatureUsageStub(FeatureId.AvMyQuarantine);
            ignored = new FeatureUsageStub(FeatureId.AvMyQuarantineRestore);
            ignored = new FeatureUsageStub(FeatureId.AvMyQuarantineDelete);
            ignored = new FeatureUsageStub(FeatureId.AvMyQuarantineAddExclusion);
            // Ten ids starting with AvScan run from here through the device-controls click. They
            // cover the base scan, pause and resume, and the scan-type steps (ready, add and
            // remove location, prompted remove, add device).
            ignored = new FeatureUsageStub(FeatureId.AvScan);
            ignored = new FeatureUsageStub(FeatureId.AvScanPause);
            ignored = new FeatureUsageStub(FeatureId.AvScanResume);
            ignored = new FeatureUsageStub(FeatureId.AvScanType);
            ignored = new FeatureUsageStub(FeatureId.AvScanTypeReady);
            ignored = new FeatureUsageStub(FeatureId.AvScanTypeAddLocation);
            ignored = new FeatureUsageStub(FeatureId.AvScanTypeRemoveLocation);
            ignored = new FeatureUsageStub(FeatureId.AvScanTypePromptedRemoveLocation);
            ignored = new FeatureUsageStub(FeatureId.AvScanTypeAddDevice);
            ignored = new FeatureUsageStub(FeatureId.AvScanDeviceControlsClick);
            // Five AvSettings ids: the base id, the two history save choices, the device-controls
            // manager and help.
            ignored = new FeatureUsageStub(FeatureId.AvSettings);
            ignored = new FeatureUsageStub(FeatureId.AvSettingsHistoryEnableSave);
            ignored = new FeatureUsageStub(FeatureId.AvSettingsHistoryDoNotSave);
            ignored = new FeatureUsageStub(FeatureId.AvSettingsDeviceControlsOpenManager);
            ignored = new FeatureUsageStub(FeatureId.AvSettingsHelp);
            // Seven consecutive AvHelp ids, one per help link, from the user guide through the
            // release notes.
            ignored = new FeatureUsageStub(FeatureId.AvHelpUserGuide);
            ignored = new FeatureUsageStub(FeatureId.AvHelpQuickStartTour);
            ignored = new FeatureUsageStub(FeatureId.AvHelpVideo);
            ignored = new FeatureUsageStub(FeatureId.AvHelpTechSupport);
            ignored = new FeatureUsageStub(FeatureId.AvHelpManageLicense);
            ignored = new FeatureUsageStub(FeatureId.AvHelpContactUs);
            ignored = new FeatureUsageStub(FeatureId.AvHelpReleaseNotes);
            // This single scan id stands apart from the other AvScan ids, between the help and
            // navigation groups.
            ignored = new FeatureUsageStub(FeatureId.AvScanSuspiciousActivity);
            // Eleven AvNavigation ids run from here through the upload-a-sample entry. Back,
            // expand and exit ids appear twice, once with the Av infix and once with Other, and
            // entry ids appear for click and left.
            ignored = new FeatureUsageStub(FeatureId.AvNavigationBackButton);
            ignored = new FeatureUsageStub(FeatureId.AvNavigationAvBack);
            ignored = new FeatureUsageStub(FeatureId.AvNavigationAvExpand);
            ignored = new FeatureUsageStub(FeatureId.AvNavigationAvClickEntry);
            ignored = new FeatureUsageStub(FeatureId.AvNavigationAvLeftEntry);
            ignored = new FeatureUsageStub(FeatureId.AvNavigationAvExit);
            ignored = new FeatureUsageStub(FeatureId.AvNavigationOtherBack);
            ignored = new FeatureUsageStub(FeatureId.AvNavigationOtherExpand);
            ignored = new FeatureUsageStub(FeatureId.AvNavigationOtherExit);
            ignored = new FeatureUsageStub(FeatureId.AvNavigationWhatsNew);
            ignored = new FeatureUsageStub(FeatureId.AvNavigationUploadASample);
            // Three quick start tour ids: start, the final configure-paths click and the final
            // close.
            ignored = new FeatureUsageStub(FeatureId.AvQuickStartTourStart);
            ignored = new FeatureUsageStub(FeatureId.AvQuickStartTourFinalConfigurePathsClick);
            ignored = new FeatureUsageStub(FeatureId.AvQuickStartTourFinalClose);
            // Five upload-sample ids: upload file, the email and description text changes,
            // choose-file cancel, and send another file.
            ignored = new FeatureUsageStub(FeatureId.AvUploadSampleUploadFile);
            ignored = new FeatureUsageStub(FeatureId.AvUploadSampleEmailTextChanged);
            ignored = new FeatureUsageStub(FeatureId.AvUploadSampleDescriptionTextChanged);
            ignored = new FeatureUsageStub(FeatureId.AvUploadSampleChooseFileCancel);
            ignored = new FeatureUsageStub(FeatureId.AvUploadSampleSendAnotherFileClick);
            // Three warn-replace ids, for warn, do-not-warn and settings.
            ignored = new FeatureUsageStub(FeatureId.AvWarnReplaceWarn);
            ignored = new FeatureUsageStub(FeatureId.AvWarnReplaceDoNotWarn);
            ignored = new FeatureUsageStub(FeatureId.AvWarnReplaceSettings);
            // Two ids for the scan type card's scan-now and settings actions, followed by eleven
            // AvScanThreatsCard ids for the threats card and its results.
            ignored = new FeatureUsageStub(FeatureId.AvScanTypeCardScanNow);
            ignored = new FeatureUsageStub(FeatureId.AvScanTypeCardSettings);
            // The threats-card block spans scan-now and settings, the no-threats close, removed
            // and auto-removed results, and view-list, remove, ignore, restore and delete. It ends
            // with report false positive.
            ignored = new FeatureUsageStub(FeatureId.AvScanThreatsCardScanNow);
            ignored = new FeatureUsageStub(FeatureId.AvScanThreatsCardSettings);
            ignored = new FeatureUsageStub(FeatureId.AvScanThreatsCardNoThreatsClose);
            ignored = new FeatureUsageStub(FeatureId.AvScanThreatsCardThreatsRemoved);
            ignored = new FeatureUsageStub(FeatureId.AvScanThreatsCardThreatsAutoRemoved);
            ignored = new FeatureUsageStub(FeatureId.AvScanThreatsCardViewThreatsList);
            ignored = new FeatureUsageStub(FeatureId.AvScanThreatsCardRemoveThreats);
            ignored = new FeatureUsageStub(FeatureId.AvScanThreatsCardIgnoreThreats);
            ignored = new FeatureUsageStub(FeatureId.AvScanThreatsCardRestoreThreats);
            ignored = new FeatureUsageStub(FeatureId.AvScanThreatsCardDeleteThreats);
            ignored = new FeatureUsageStub(FeatureId.AvScanThreatsCardReportFalsePositive);
            // Five AvIgnoreThreatConfirmation ids: report wrong threat, then the false-positive
            // description, email, ok and cancel.
            ignored = new FeatureUsageStub(FeatureId.AvIgnoreThreatConfirmationReportWrongThreat);
            ignored = new FeatureUsageStub(FeatureId.AvIgnoreThreatConfirmationReportFalsePositiveDescription);
            ignored = new FeatureUsageStub(FeatureId.AvIgnoreThreatConfirmationReportFalsePositiveEmail);
            ignored = new FeatureUsageStub(FeatureId.AvIgnoreThreatConfirmationReportFalsePositiveOk);
            ignored = new FeatureUsageStub(FeatureId.AvIgnoreThreatConfirmationReportFalsePositiveCancel);
            // Three AvQuarantine ids without the My prefix: restore for devices, delete items and
            // manage exclusions. They are distinct from the AvMyQuarantine ids above.
            ignored = new FeatureUsageStub(FeatureId.AvQuarantineRestoreForDevices);
            ignored = new FeatureUsageStub(FeatureId.AvQuarantineDeleteItems);
            ignored = new FeatureUsageStub(FeatureId.AvQuarantineManageExclusions);
            // The settings dialog has separate get and set ids.
            ignored = new FeatureUsageStub(FeatureId.AvSettingsDialogGet);
            ignored = new FeatureUsageStub(FeatureId.AvSettingsDialogSet);
            // Automatic pause and resume have their own ids, separate from AvScanPause and
            // AvScanResume built earlier.
            ignored = new FeatureUsageStub(FeatureId.AvScanPauseAutomatically);
            ignored = new FeatureUsageStub(FeatureId.AvScanResumeAutomatically);
            // The add-location select id is distinct from AvScanTypeAddLocation.
            ignored = new FeatureUsageStub(FeatureId.AvScanTypeAddLocationSelect);
            // AvScanTypeRemoveLocation already received a stub earlier in this method, so this
            // line constructs a second stub for the same id.
            ignored = new FeatureUsageStub(FeatureId.AvScanTypeRemoveLocation);
            // Get and set policy ids for the history settings dialog, distinct from the
            // AvSettingsHistory save ids.
            ignored = new FeatureUsageStub(FeatureId.AvHistorySettingsDialogGetPolicy);
            ignored = new FeatureUsageStub(FeatureId.AvHistorySettingsDialogSetPolicy);
            // The last three ids pair automatic restore, delete and exclude with the NoDevicesSet
            // suffix. With them, the list reaches its eighty-fifth construction.
            ignored = new FeatureUsageStub(FeatureId.AvMyQuarantineAutoRestoreNoDevicesSet);
            ignored = new FeatureUsageStub(FeatureId.AvMyQuarantineAutoDeleteNoDevicesSet);
            ignored = new FeatureUsageStub(FeatureId.AvMyQuarantineAutoExcludeNoDevicesSet);
        }

        #endregion
    }
}
