/*
 * Offers a settable FilePath string next to a BrowseCommand.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Presentation.ViewModels
{
    public interface ICreateReportViewModel : IViewModel
    {
        string FilePath { get; set; }

        IPresentationCommand BrowseCommand { get; }
    }
}
