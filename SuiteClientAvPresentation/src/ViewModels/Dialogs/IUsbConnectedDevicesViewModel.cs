/*
 * USB dialog view model with commands to add whitelist data and to close the pop-up, plus an
 * AddedWhitelistData event that listeners can subscribe to.
 */
using System;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;

namespace Suite.Client.Av.Presentation.ViewModels.Dialogs
{
    public interface IUsbConnectedDevicesViewModel : IDialogViewModel
    {
        event EventHandler AddedWhitelistData;

        IPresentationCommand AddWhitelistUSBCommand { get; }

        IPresentationCommand CloseUSBPopUpCommand { get; }
    }
}
