/*
 * Debug page data: its own header view model, an observable list of IDebugItemViewModel entries,
 * and a back command. IGenericDebugItemViewModel is one entry type that extends
 * IDebugItemViewModel.
 */
using Foundation.Common.Collections;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Presentation.ViewModels.Header;

namespace Suite.Client.Presentation.ViewModels
{
    public interface IDebugViewModel : IViewModel
    {
        IHeaderViewModel Header { get; }

        IObservableReadOnlyCollection<IDebugItemViewModel> DebugItems { get; }

        IPresentationCommand BackCommand { get; }
    }
}
