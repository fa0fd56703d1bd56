/*
 * Preview of the last scan report, made of three label strings and a command that opens the full
 * report.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IScanReportPreviewViewModel : IViewModel
    {
        string LastScanOnLabel { get; }

        string ScannedItemsCountLabel { get; }

        string ProcessedItemsCountLabel { get; }

        IPresentationCommand OpenReportCommand { get; }
    }
}
