/*
 * Describes the whitelist screen: the trusted USB devices, a checked flag and an empty flag, with
 * commands to go back, select all, remove entries or add new ones.
 */
using System.ComponentModel;
using Foundation.Common.Collections;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Common.Av.Communication;

namespace Suite.Client.Av.Presentation.ViewModels.Usb
{
    public interface IUsbWhitelistViewModel : IViewModel, ICleanableComponent, INotifyPropertyChanged, INotifyPropertySet
    {
        IObservableReadOnlyCollection<USBElements> WhitelistedUsbEntities { get; }

        /// <summary>
        /// A single flag for the whole screen rather than one per device.
        /// </summary>
        bool IsChecked { get; set; }

        bool IsEmpty { get; set; }

        IPresentationCommand BackCommand { get; }

        IPresentationCommand SelectAllCommand { get; }

        IPresentationCommand RemoveFromWhitelistCommand { get; }

        IPresentationCommand AddToWhitelistCommand { get; }
    }
}
