/*
 * Dashboard page data: user name, error and active flags with an error message, a SuitePartner,
 * cards, one banner and one footer.
 */
using Foundation.Common.Collections;
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Common.Account;

namespace Suite.Client.Presentation.ViewModels
{
    public interface IDashboardViewModel : IViewModel
    {
        string UserName { get; }

        bool IsError { get; }

        bool IsActive { get; }

        string ErrorMessage { get; }

        SuitePartner Partner { get; }

        /// <summary>
        /// Cards is an observable read-only collection, while Banner and Footer are single view
        /// models.
        /// </summary>
        IObservableReadOnlyCollection<IDashboardCardViewModel> Cards { get; }

        IDashboardBannerViewModel Banner { get; }

        IFooterViewModel Footer { get; }
    }
}
