/*
 * Quick-scan tab with the same report preview and start command as the full-scan tab, but without
 * drive selection or a shutdown option.
 */
using Foundation.Common.Collections;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Av.Presentation.ViewModels.Tabs
{
    public interface IQuickScanViewModel : Suite.Client.Presentation.ViewModels.Menu.ITabItemViewModel
    {
        IScanReportPreviewViewModel ScanReportPreviewViewModel { get; }

        IPresentationCommand StartScanCommand { get; }
    }
}
