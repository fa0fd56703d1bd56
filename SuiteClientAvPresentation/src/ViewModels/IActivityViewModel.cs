/*
 * Navigation page listing activity items in an observable read-only collection, so the view can
 * follow additions and removals. It also has commands to clear all entries and to go back.
 */
using Foundation.Common.Collections;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IActivityViewModel : INavigationPageViewModel
    {
        IObservableReadOnlyCollection<IActivityItemViewModel> Activities { get; }

        IPresentationCommand ClearAllCommand { get; }

        IPresentationCommand BackCommand { get; }
    }
}
