/*
 * Shows whichever view model the region manager places in the shell region. The subscription
 * assigns it to Content, and the setter cleans up the previously shown view model before replacing
 * it.
 */
using System.Collections.Generic;
using Suite.Client.Presentation;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Navigation;

namespace Suite.Client.Presentation.ViewModels
{
  internal sealed class MainViewModel : ViewModel, IMainViewModel
  {
    private readonly IRegionManager _regionManager;

    private IViewModel _content;

    public MainViewModel(IRegionManager regionManager)
    {
      Check.NotNull(regionManager, nameof(regionManager));

      _regionManager = regionManager;
    }

    public IViewModel Content
    {
      get => _content;
      private set
      {
        // Cleanup runs only for a different instance, so reassigning the current view model does
        // not tear it down.
        if (!ReferenceEquals(_content, value))
        {
          _content?.Cleanup();
        }
        SetProperty(ref _content, value);
      }
    }

    protected override IEnumerable<System.IDisposable> ProvideSubscriptions()
    {
      yield return _regionManager.RegisterRegion(PresentationRegions.Shell, e => Content = e);
    }
  }
}
