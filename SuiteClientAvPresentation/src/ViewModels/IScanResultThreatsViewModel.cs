/*
 * Result page for a scan that found threats. It has an observable list of the shared quarantine
 * item contract, bulk delete and ignore commands, back navigation, the scanned-file count and the
 * elapsed time. Only delete-all has an availability flag here, whereas the quarantine screen flags
 * ignore-all.
 */
using Foundation.Common.Collections;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IScanResultThreatsViewModel : INavigationPageViewModel
    {
        IPresentationCommand DeleteAllCommand { get; }

        IPresentationCommand IgnoreAllCommand { get; }

        IPresentationCommand BackCommand { get; }

        IObservableReadOnlyCollection<IQuarantineItemViewModel> Threats { get; }

        long FilesScannedCount { get; }

        System.TimeSpan ElapsedTime { get; }

        bool IsDeleteAllAvailable { get; }
    }
}
