/*
 * Scan progress page contract with percentage progress, nested scan details, the scan type, paused
 * state, and pause, resume and stop commands. ShutdownAfterScan is the only settable member, so
 * the view can bind it two-way.
 */
using Foundation.Common;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Presentation.ViewModels;
using Suite.Common.Av;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IScanProgressViewModel : INavigationPageViewModel
    {
        Percentage Progress { get; }

        IScanInfoViewModel Details { get; }

        OnDemandScanType ScanType { get; }

        bool IsPaused { get; }

        bool ShutdownAfterScan { get; set; }

        IPresentationCommand ResumeCommand { get; }

        IPresentationCommand PauseCommand { get; }

        IPresentationCommand StopCommand { get; }
    }
}
