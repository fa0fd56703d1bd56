/*
 * Describes the add-to-whitelist screen: a list of USB devices to pick from, the chosen device and
 * its name, flags for the empty and all-trusted cases, and back and add commands.
 */
using System.ComponentModel;
using Foundation.Common.Collections;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Common.Av.Communication;

namespace Suite.Client.Av.Presentation.ViewModels.Usb
{
    public interface IUsbAddToWhitelistViewModel : IViewModel, ICleanableComponent, INotifyPropertyChanged, INotifyPropertySet
    {
        string UsbName { get; set; }

        USBElements SelectedUsbEntity { get; set; }

        IObservableReadOnlyCollection<USBElements> AllUsbEntities { get; }

        /// <summary>
        /// Settable, unlike AllUsbEntities, so the flag can change without replacing the device
        /// list.
        /// </summary>
        bool IsEmpty { get; set; }

        /// <summary>
        /// Set when every connected device is already trusted.
        /// </summary>
        bool AllUsbsWhitelisted { get; set; }

        IPresentationCommand BackCommand { get; }

        IPresentationCommand AddToWhitelistCommand { get; }
    }
}
