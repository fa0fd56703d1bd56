/*
 * Quarantine screen contract: an observable list of quarantine items, bulk delete and ignore
 * commands with an availability flag for ignore-all, a last-updated timestamp, and nested cards
 * for ignored threats and activity. Unlike the other list pages, it derives from IViewModel and
 * not from INavigationPageViewModel.
 */
using System;
using Foundation.Common.Collections;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IQuarantineViewModel : IViewModel
    {
        IObservableReadOnlyCollection<IQuarantineItemViewModel> Quarantined { get;  }

        IPresentationCommand DeleteAllCommand { get; }

        IPresentationCommand IgnoreAllCommand { get; }

        IPresentationCommand BackCommand { get; }

        bool IsIgnoreAllAvailable { get; }

        DateTimeOffset UpdatedDate { get; }

        IIgnoredCardViewModel IgnoredCard { get; }

        IActivityCardViewModel ActivityCard { get; }
    }
}
