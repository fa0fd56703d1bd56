/*
 * Defines the total cleaner tab's contract: an activation key and state for display, plus five
 * commands the view binds to for activating, continuing, opening, getting help and downloading
 * again.
 */
using System.ComponentModel;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Presentation.ViewModels.Menu;
using Suite.Common.Account;

namespace Suite.Client.Av.Presentation.ViewModels.Tabs
{
    public interface ITotalCleanerViewModel : ITabItemViewModel, IViewModel, ICleanableComponent, INotifyPropertyChanged, INotifyPropertySet
    {
        /// <summary>
        /// Getter only, so the key can be read through this interface but not set.
        /// </summary>
        string ActivationKey { get; }

        TotalCleanerState TotalCleanerState { get; }

        IPresentationCommand ActivateCommand { get; }

        IPresentationCommand ContinueCommand { get; }

        IPresentationCommand OpenCommand { get; }

        IPresentationCommand GetHelpCommand { get; }

        IPresentationCommand DownloadAgainCommand { get; }
    }
}
