/*
 * Scan-start page with tabs. It has an on-demand availability flag, settable IsEnabled and
 * SelectedTab values for two-way binding, and an observable list of tab view models.
 */
using Foundation.Common.Collections;
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels.Menu;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IReadyToScanViewModel : INavigationPageViewModel
    {
        bool IsOnDemandScanAvailable { get; }

        bool IsEnabled { get; set; }

        int SelectedTab { get; set; }

        IObservableReadOnlyCollection<ITabItemViewModel> TabItems { get; }
    }
}
