/*
 * Full-scan tab with an observable list of drive entries, a settable ShutdownAfterScan flag, a
 * report preview and a start command. The drive selection lives on each entry's IsSelected and not
 * on this tab.
 */
using Foundation.Common.Collections;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Av.Presentation.ViewModels.Tabs
{
    public interface IFullScanViewModel : Suite.Client.Presentation.ViewModels.Menu.ITabItemViewModel
    {
        IObservableReadOnlyCollection<IDriveInstanceViewModel> DriveEntityList { get;  }

        bool ShutdownAfterScan { get; set; }

        IScanReportPreviewViewModel ScanReportPreviewViewModel { get; }

        IPresentationCommand StartScanCommand { get; }
    }
}
