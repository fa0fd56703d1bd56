/*
 * Hosts the shell's display areas: a main content view model, a toast and a modal overlay, plus
 * header and menu children that are assigned from outside. When the base class asks for
 * subscriptions, the shell registers three regions with the region manager, and each region routes
 * an incoming view model to one property setter. Content and Toast clean up the view model they
 * replace before raising change notification, while ModalOverlay just swaps its value.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Foundation.Composition.Annotations;
using Suite.Client.Presentation.ViewModels.Header;
using Suite.Client.Presentation.ViewModels.Menu;
using Suite.Client.Presentation;
using Foundation.Sdk.Composition;

namespace Suite.Client.Presentation.ViewModels
{
	internal sealed class ShellViewModel : ViewModel, IShellViewModel
	{
		private readonly IRegionManager _regionManager;
		private IViewModel _content;
		private IViewModel _toast;
		private IViewModel _modalOverlay;
		private IHeaderViewModel _header;
		private IMenuViewModel _menu;

	  public ShellViewModel(
			[NotNull] IRegionManager regionManager
		)
	  {
      _regionManager = regionManager;
    }

    [Child, Externally]
    public IHeaderViewModel Header
    {
      get => _header;
      private set => _header = value;
    }

    [Child, Externally]
    public IMenuViewModel Menu
    {
      get => _menu;
      private set => _menu = value;
    }

    public IViewModel Content
    {
      get => _content;
			private set 
			{
				// The call is null-conditional, so the first assignment, when nothing is shown
				// yet, skips cleanup.
				_content?.Cleanup();
				SetProperty(ref _content, value);
			}
		}

    public IViewModel Toast
    {
      get => _toast;
			private set 
			{
				_toast?.Cleanup();
				SetProperty(ref _toast, value);
			}
		}

    public IViewModel ModalOverlay
    {
      get => _modalOverlay;
      private set => SetProperty(ref _modalOverlay, value);
    }

    protected override IEnumerable<IDisposable> ProvideSubscriptions()
    {
      // The iterator is lazy, so none of the regions is registered until the base class enumerates
      // this sequence.
      yield return _regionManager.RegisterRegion(PresentationRegions.Main,   SetContent);
			yield return _regionManager.RegisterRegion(PresentationRegions.Toast,  SetToast);
			yield return _regionManager.RegisterRegion(PresentationRegions.Dialog, SetModalOverlay);
    }

    private void SetContent(IViewModel viewModel)
		{
			Content = viewModel;
		}

		private void SetToast(IViewModel viewModel)
		{
			Toast = viewModel;
		}

		private void SetModalOverlay(IViewModel viewModel)
		{
			ModalOverlay = viewModel;
		}
  }
}
