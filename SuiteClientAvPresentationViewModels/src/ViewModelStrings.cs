using System.Collections.Generic;
using System;
using Foundation.Sdk.Presentation.ViewModels.Tracking;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// Texts of the activity screen's clear-all dialog and its toasts.
    /// </summary>
    internal sealed class ActivityViewModelStrings
    {
        /// <summary>
        /// One shared instance; the texts are expression-bodied, so every read returns the same
        /// literal and the class holds no state.
        /// </summary>
        public static readonly ActivityViewModelStrings Default = new ActivityViewModelStrings();

        public string Dialog_ClearAll_Title => "Clear all activity";

        public string Dialog_ClearAll_Message => "All entries will be removed from the activity list.";

        public string Dialog_Clear_Button => "Clear";

        public string Dialog_Cancel_Button => "Cancel";

        public string Toast_ClearAllActivityDone => "The activity list was cleared.";

        public string Toast_ClearAllActivityFailed => "The activity list could not be cleared.";
    }

    /// <summary>
    /// Reached through Instance; it holds only the key that names the clear-all dialog for
    /// tracking.
    /// </summary>
    internal sealed class MessageDialogKeys
    {
        public static readonly MessageDialogKeys Instance = new MessageDialogKeys();

        /// <summary>
        /// The key is created once with the shared instance, so every read returns the same
        /// TrackingKey.
        /// </summary>
        public TrackingKey ClearAllActivityDialog { get; } = new TrackingKey("Av.Activity.ClearAllDialog");
    }

    /// <summary>
    /// Tracking keys of the antivirus screens' dialogs, toasts and links.
    /// </summary>
    internal sealed class TrackingKeys
    {
        /// <summary>
        /// Instance members are read through Instance, while the static fields and nested classes
        /// below are read through the type itself.
        /// </summary>
        public static readonly TrackingKeys Instance = new TrackingKeys();

        public TrackingKey ClearAllActivityConfirmButton { get; } = new TrackingKey("Av.Activity.ClearAllConfirmButton");

        public TrackingKey ClearAllActivityCancelButton { get; } = new TrackingKey("Av.Activity.ClearAllCancelButton");

        public TrackingKey ClearAllActivityDoneToast { get; } = new TrackingKey("Av.Activity.ClearAllDoneToast");

        public TrackingKey ClearAllActivityFailedToast { get; } = new TrackingKey("Av.Activity.ClearAllFailedToast");

        public static readonly TrackingKey ObjectDetails = new TrackingKey("Av.ScanResult.ObjectDetails");

        public static readonly TrackingKey QUARANTINE_DELETEALL_NOTIFICATION_TOAST = new TrackingKey("Av.Quarantine.DeleteAllToast");

        public static readonly TrackingKey QUARANTINE_IGNOREALL_NOTIFICATION_TOAST = new TrackingKey("Av.Quarantine.IgnoreAllToast");

        public static readonly TrackingKey AvDevicesToast = new TrackingKey("Av.Dashboard.DevicesToast");

        public static readonly TrackingKey AntivirusDroplistItemHuawei = new TrackingKey("Av.UsbFeatures.DroplistItem");

        public static readonly TrackingKey Av_BrowserScanner_Scanner_Type_Standard_Antivirus = new TrackingKey("Av.UsbFeatures.ScannerTypeStandard");

        public static readonly TrackingKey TrackingKeyLinkToR2Settings = new TrackingKey("Av.UsbFeatures.SettingsLink");

        public static readonly TrackingKey Av_UsbPort_Anti_Botnet_Reputation_Colona = new TrackingKey("Av.UsbFeatures.UsbPort");

        public static readonly TrackingKey Av_UsbFeatures_SaveSuccess = new TrackingKey("Av.UsbFeatures.SaveSuccess");

        public static readonly TrackingKey Av_AppButton_AntiCoin_Brave = new TrackingKey("Av.UsbFeatures.AppButton");

        public static class ScheduleFirstScanOptions
        {
            public static readonly TrackingKey Later = new TrackingKey("Av.ScheduleFirstScan.Later");

            public static readonly TrackingKey ThreeDays = new TrackingKey("Av.ScheduleFirstScan.ThreeDays");

            public static readonly TrackingKey OneWeek = new TrackingKey("Av.ScheduleFirstScan.OneWeek");
        }

        public static class Dialogs
        {
            public static readonly TrackingKey OnDemandScanInfo = new TrackingKey("Av.Dialogs.OnDemandScanInfo");

            public static readonly TrackingKey CloseButton = new TrackingKey("Av.Dialogs.CloseButton");
        }
    }

    /// <summary>
    /// Texts of the USB devices dialog; the tracking keys name its toasts.
    /// </summary>
    internal static class UsbDialogStrings
    {
        public static string InitialUsbName() => string.Empty;

        public static string FallbackUsbName() => "USB device";

        public static string DefaultWhitelistName() => "Trusted USB device";

        public static string NoDeviceSelected() => "Select a USB device.";

        public static string MultipleDevicesSelected() => "Select only one USB device.";

        public static string WhitelistAdded() => "The USB device was added to the trusted devices.";

        /// <summary>
        /// The tracking keys in this class are returned as plain strings, unlike the TrackingKey
        /// values elsewhere in this file.
        /// </summary>
        public static string WhitelistAddedTrackingKey() => "Av.Usb.WhitelistAddedToast";

        public static string WhitelistFailed() => "The USB device could not be added to the trusted devices.";

        /// <summary>
        /// Ends with a colon and a space so that text appended to it reads as the failure's detail.
        /// </summary>
        public static string AttachedUsbFailed() => "The connected USB devices could not be read: ";

        public static string AttachedUsbFailedTrackingKey() => "Av.Usb.AttachedUsbFailedToast";
    }

    internal static class AvResources
    {
        public static string ThreatRemoveSuccess => "The threat is no longer ignored.";
    }

    internal static class Day0Events
    {
        public static class Subscriptions
        {
            public static readonly TrackingKey ThreatsListUndoOperationTracking = new TrackingKey("Av.IgnoredThreats.UndoToast");
        }
    }

    internal static class WhitelistStrings
    {
        public static string WhitelistItemAddExeTitle => "Choose a program to trust";

        public static string WhitelistItemAddExistsText => "This item is already trusted.";

        public static string IgnoredThreatResetText => "All ignored threats are watched again.";
    }

    internal static class PauseDeviceProtectionViewModelStrings
    {
        public static string PauseOptionOneHour => "For 1 hour";

        public static string PauseOptionOneDay => "For 24 hours";

        public static string PauseOptionUntilRestart => "Until the computer restarts";
    }

    /// <summary>
    /// Toast texts after a quarantine item was deleted or ignored.
    /// </summary>
    internal static class TelemetryKeys
    {
        public static string Threat_Quarantine_Item_Deleted => "The threat was deleted.";

        public static string Threat_Quarantine_Item_Ignored_With_False_Positive_Reporting => "The file was restored and reported as safe.";

        public static string Threat_Quarantine_Item_Ignored_Without_False_Positive_Reporting => "The file was restored.";
    }

    internal static class ToastConstants
    {
        public static string QuarantineIgnoreCommandFinishedToastId => "The threats were ignored.";

        public static string QuarantineRemoveCommandFinishedToastId => "The threats were deleted.";
    }

    internal static class VSTR
    {
        public static string av_periodicScan_txt => "Scheduled scan";

        /// <summary>
        /// Takes the day or days the scan runs on.
        /// </summary>
        public static string av_periodicScan_everyday_descipt => "Runs every {0}";
    }

    internal static class Features
    {
        /// <summary>
        /// The value matches the constant's own name, so nameof(PeriodicAntivirusScan) gives the
        /// same string.
        /// </summary>
        public const string PeriodicAntivirusScan = "PeriodicAntivirusScan";
    }

    internal static class LocalizableResources
    {
        /// <summary>
        /// Takes the number of threats waiting in quarantine.
        /// </summary>
        public static string NeedToResolveThreats_Message => "{0} threats need your attention";

        public static string RealTimeProtectionIsDisabled_Message => "Real-time protection is off";

        public static string YouArePrtotected_Message => "You are protected";
    }

    /// <summary>
    /// Placements of the threats card's information dialog and its button.
    /// </summary>
    internal static class Location
    {
        public static readonly TrackingKey ProtectionStatus = new TrackingKey("Av.ThreatsCard.ProtectionStatus");

        public static readonly TrackingKey ProtectionTipButton = new TrackingKey("Av.ThreatsCard.ProtectionTipButton");
    }

    /// <summary>
    /// Tray button descriptions.
    /// </summary>
    internal static class Language
    {
        public static class Knowledge
        {
            public static string TrayButtons_AvPause_Description => "Pause scan";

            public static string TrayButtons_AvResume_Description => "Resume scan";

            public static string TrayButtons_AvEnableProtection_Description => "Turn on protection";
        }
    }
}

namespace Suite.Client.Av.Presentation.ViewModels
{
    internal static class AvViewModelRes
    {
        public static string REQUIRE_USER_TO_SELECT_DRIVE => "Select at least one drive to scan.";

        public static readonly TrackingKey Errors = new TrackingKey("Av.FullScan.Errors");
    }
}

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// The quirk group that switches the quarantine's bulk ignore on or off.
    /// </summary>
    internal static class MsinfoQuirkDefinition
    {
        /// <summary>
        /// Both members are const, so their values are copied into calling assemblies at compile
        /// time, and changing one needs those callers rebuilt.
        /// </summary>
        public const string Name = "Msinfo";

        /// <summary>
        /// nameof makes the value the member's own name, so renaming this constant also changes the
        /// string it holds.
        /// </summary>
        public const string IsPruExperienceV2Enabled = nameof(IsPruExperienceV2Enabled);
    }
}

namespace Suite.Client.Av.Presentation.ViewModels
{
    internal static class ActionTrackingKeys
    {
        public static readonly TrackingKey StartInstall = new TrackingKey("Av.TotalCleaner.StartInstall");

        public static readonly TrackingKey TotalCleanerActivation = new TrackingKey("Av.TotalCleaner.Activation");
    }

    internal static class MessageToastIdentifiers
    {
        public static readonly TrackingKey AvScheduledScansToast = new TrackingKey("Av.ScheduleScan.ScheduledToast");
    }
}

namespace Suite.Client.Av.Presentation.ViewModels.Tabs
{
    /// <summary>
    /// Names given to the scheduled-scan rules, one per kind of schedule.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// Six fields with seconds first: fires at 00:00:00 every day.
        /// </summary>
        public const string DailyScheduleCron = "0 0 0 * * ?";

        /// <summary>
        /// Fires at minute 0, second 0 of every hour.
        /// </summary>
        public const string HourlyScheduleCron = "0 0 * * * ?";

        /// <summary>
        /// Fires at second 0 of every minute.
        /// </summary>
        public const string MinutesScheduleCron = "0 * * * * ?";
    }

    /// <summary>
    /// QuickScanPaths is a shared zero-length array: every read returns the same instance, and its
    /// count is always 0.
    /// </summary>
    internal static class ScanPaths
    {
        /// <summary>
        /// A quick scan sends no locations: the service scans its own quick-scan locations.
        /// </summary>
        public static readonly IReadOnlyCollection<string> QuickScanPaths = Array.Empty<string>();
    }
}
