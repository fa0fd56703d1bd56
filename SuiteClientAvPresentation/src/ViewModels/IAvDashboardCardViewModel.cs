/*
 * Dashboard card contract that adds status text, a device name, a quarantined count and a busy
 * flag to the shared card.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IAvDashboardCardViewModel : IDashboardCardViewModel
    {
        /// <summary>
        /// This is the only settable member, so a bound toggle can write it back; IsEnableAvailable
        /// stays read-only.
        /// </summary>
        bool IsEnabled { get; set; }

        bool IsEnableAvailable { get; }

        bool IsBusy { get; }

        string StatusMessage { get; }

        string DeviceName { get; }

        int QuarantinedCount { get; }
    }
}
