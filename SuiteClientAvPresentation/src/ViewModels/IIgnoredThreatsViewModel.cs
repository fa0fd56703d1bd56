/*
 * Navigation page of ignored threats held in an observable read-only collection, so the view sees
 * changes. It has commands to add to the whitelist, delete all ignored entries and go back.
 */
using Foundation.Common.Collections;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IIgnoredThreatsViewModel : INavigationPageViewModel
    {
        IObservableReadOnlyCollection<IIgnoredThreatItemViewModel> Ignored { get; }

        IPresentationCommand AddToWhitelistCommand { get; }

        IPresentationCommand DeleteAllIgnoredCommand { get; }

        IPresentationCommand BackCommand { get; }
    }
}
