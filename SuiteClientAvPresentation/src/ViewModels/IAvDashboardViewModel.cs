/*
 * Main antivirus dashboard page contract. It holds status and sub-status text, device counts, an
 * optional expiry countdown split into days, hours, minutes and seconds, and a signatures card. It
 * also carries scan and navigation commands, availability flags, pause and resume timing, update
 * progress and education info.
 */
using System;
using Foundation.Common;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels.Menu;
using Suite.Common.Av;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IAvDashboardViewModel : INavigationPageViewModel
    {
        bool IsVpnVisible { get; }

        int NumOfDevices { get; }

        int MaxNumOfDevices { get; }

        string StatusMessage { get; }

        /// <summary>
        /// Nullable, so "no countdown" can be told apart from zero. The hour, minute and second
        /// parts below follow the same pattern.
        /// </summary>
        int? ExpirationDays { get; }

        string SubStatusMessage { get; }

        int? ExpirationHours { get; }

        int? ExpirationMinutes { get; }

        int? ExpirationSeconds { get; }

        ISignaturesCardViewModel SignaturesCard { get; }

        IPresentationCommand ScanNowCommand { get; }

        IPresentationCommand ScanReportCommand { get; }

        IPresentationCommand OpenScanHistoryCommand { get; }

        IPresentationCommand OpenUltraVpnCommand { get; }

        IAsyncPresentationCommand EnableCommand { get; }

        bool IsOnDemandScanAvailable { get; }

        bool IsOnAccessScanAvailable { get; }

        /// <summary>
        /// Both IsEnabled and IsEnableAvailable are settable here, whereas the card contract keeps
        /// availability read-only.
        /// </summary>
        bool IsEnabled { get; set; }

        bool IsEnableAvailable { get; set; }

        /// <summary>
        /// Nullable, so the absence of a resume time is null rather than a zero span.
        /// ResumePercentage is a separate double.
        /// </summary>
        TimeSpan? ResumeTime { get; }

        bool IsBusy { get; }

        Percentage UpdateProgress { get; }

        bool HasProgress { get; }

        double ResumePercentage { get; }

        IAvEducationInfoViewModel EducationInfo { get; }

        string ScanNowDisabledTooltip { get; }
    }
}
