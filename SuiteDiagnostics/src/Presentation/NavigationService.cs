/*
 * Keeps a history of view models shown in the main region: each forward navigation pushes the view
 * model the navigator returns, going back cleans up the top entry and re-shows the new top, and
 * disposal cleans up every entry still held.
 */
using System.Collections.Generic;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Navigation;

namespace Suite.Diagnostics.Presentation;

/// <summary>
/// Service to route request to UI UiRegions
/// </summary>
internal sealed class NavigationService : ExclusiveRegionPresenter, INavigationService
{
    /// <summary>
    /// The top entry is the view model most recently navigated to; entries are cleaned up when
    /// popped.
    /// </summary>
    private readonly Stack<IViewModel> historystack = new();

    public NavigationService(IRegionLeasing regionLeasing, IRegionRegistrationEvents regionRegistrationEvents)
        : base(regionLeasing, regionRegistrationEvents, PresentationRegions.Main)
    {
    }

    #region Implementation of INavigationService

    public void Navigate<TViewModel>() where TViewModel : class, IViewModel
    {
        var viewModel = base.Navigator.Navigate<TViewModel>();
        this.historystack.Push(viewModel);
    }

    public void NavigateBack()
    {
        if (this.historystack.Count > 0)
        {
            // Each pushed view model must implement ICleanableComponent, or the cast below throws.
            var currentViewModel = this.historystack.Pop();

            ((ICleanableComponent)currentViewModel).Cleanup();
        }

        // After a single Navigate, the pop leaves the stack empty, so no navigation call is made.
        if (this.historystack.Count > 0)
        {
            var viewModel = this.historystack.Peek();
            base.Navigator.Navigate(viewModel);
        }
    }

    #endregion Implementation of INavigationService


    #region Overrides of ViewModel

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            while (this.historystack.Count > 0)
            {
                var currentViewModel = this.historystack.Pop();

                ((ICleanableComponent)currentViewModel).Cleanup();
            }
        }

        base.Dispose(disposing);
    }

    #endregion Overrides of ViewModel
}
