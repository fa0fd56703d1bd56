/*
 * Onboarding data: a BeginCommand and the pages, each of which carries its own Order.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using System.Collections.Generic;

namespace Suite.Client.Presentation.ViewModels
{
    public interface IOnboardingViewModel : IViewModel
    {
        IPresentationCommand BeginCommand { get; }

        /// <summary>
        /// Pages is a plain IEnumerable, so it has no count and no change notification, and it can
        /// be re-evaluated on every enumeration.
        /// </summary>
        IEnumerable<IOnboardingItemViewModel> Pages { get; }
    }
}
