/*
 * Navigation page with tabs: an observable list of tab view models and a settable int SelectedTab
 * that the view writes back.
 */
using Foundation.Common.Collections;
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels.Menu;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IPerformanceViewModel : INavigationPageViewModel
    {
        int SelectedTab { get; set; }

        IObservableReadOnlyCollection<ITabItemViewModel> TabItems { get; }
    }
}
