/*
 * Scan report tab: threats as the shared quarantine item contract in an observable list, nested
 * scan details, and elapsed time and scanned count repeated at top level. It also has bulk delete
 * and ignore commands.
 */
using System;
using Foundation.Common.Collections;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Av.Presentation.ViewModels.Tabs
{
    public interface IScanReportViewModel : Suite.Client.Presentation.ViewModels.Menu.ITabItemViewModel
    {        
        IObservableReadOnlyCollection<IQuarantineItemViewModel> Threats { get; }

        IScanInfoViewModel Details { get; }

        TimeSpan ElapsedTime { get; }

        long FilesScannedCount { get; }

        IPresentationCommand DeleteAllCommand { get; }

        IPresentationCommand IgnoreAllCommand { get; }
    }
}
