/*
 * Dashboard banner view model that extends the shared banner contract with a message, a paused
 * flag, a scanned-file count, and commands to open details and to resume.
 */
using System.Windows;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Presentation.ViewModels;
using Suite.Common.Av;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IAvDashboardBannerViewModel : IDashboardBannerViewModel
    {
        string Message { get; }

        bool IsPaused { get; }

        /// <summary>
        /// A long rather than an int, so counts above about 2.1 billion still fit.
        /// </summary>
        long FilesScanned { get; }

        IPresentationCommand OpenDetailsCommand { get; }

        IPresentationCommand ResumeCommand { get; }
    }
}
