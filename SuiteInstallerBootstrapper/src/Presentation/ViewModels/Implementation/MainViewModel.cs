/*
 * Hosts the main screen's content slot and modal-overlay slot, both filled through the region
 * manager. When subscriptions are set up, it registers the main and modal-overlay regions.
 * Whatever view model is then placed in a region is assigned to the matching property.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Foundation.Composition.Annotations;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Navigation;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels.Implementation;

/// <summary>
/// Represents the view model leveraged by a view that will render the main screen for the application.
/// </summary>
[UsedImplicitly]
internal sealed class MainViewModel(IRegionManager regionManager) : ViewModel, IMainViewModel
{
    private IViewModel _content;

    private IViewModel _modalOverlay;

    #region IMainViewModel implementation
    [Child, Externally]
    public IHeaderViewModel Header { get; private set; }

    [Child]
    public IViewModel Content
    {
        get
        {
            return _content;
        }

        // Replacing the content first cleans up the outgoing view model when it supports cleanup.
        // The modal overlay setter does no such cleanup.
        private set
        {
            (_content as ICleanableComponent)?.Cleanup();

            SetProperty(ref _content, value);
        }
    }

    [Child]
    public IViewModel ModalOverlay
    {
        get
        {
            return _modalOverlay;
        }

        private set
        {
            SetProperty(ref _modalOverlay, value);
        }
    }
    #endregion

    protected override IEnumerable<IDisposable> ProvideSubscriptions()
    {
        // Each registration returns a disposable, which is handed to the base class along with the
        // other subscriptions.
        yield return regionManager.RegisterRegion(PresentationRegions.Main, vm => Content = vm);
        yield return regionManager.RegisterRegion(PresentationRegions.ModalOverlay, vm => ModalOverlay = vm);
    }
}
