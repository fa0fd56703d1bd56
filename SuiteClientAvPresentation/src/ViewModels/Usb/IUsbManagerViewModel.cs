/*
 * Declares the USB manager contract: the IsAutoOn and IsWhiteListOn toggles, plus commands that
 * open the USB features and whitelist screens.
 */
using System.ComponentModel;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Av.Presentation.ViewModels.Usb
{
    public interface IUsbManagerViewModel : IViewModel, ICleanableComponent, INotifyPropertyChanged, INotifyPropertySet
    {
        IPresentationCommand OpenUsbFeaturesCommand { get; }

        IPresentationCommand OpenUsbWhitelistCommand { get; }

        /// <summary>
        /// Settable, so bindings can write user changes back.
        /// </summary>
        bool IsAutoOn { get; set; }

        bool IsWhiteListOn { get; set; }
    }
}
