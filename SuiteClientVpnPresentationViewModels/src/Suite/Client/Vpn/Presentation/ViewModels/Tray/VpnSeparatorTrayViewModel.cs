/*
 * Provides a tray entry with an empty icon key, an empty description and a command that does
 * nothing, so it shows no text and triggers no action. It returns order 23, one after the connect
 * and disconnect entries.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using System;

namespace Suite.Client.Vpn.Presentation.ViewModels.Tray
{
    internal class VpnSeparatorTrayViewModel : ViewModel, IVpnSeparatorTrayViewModel
    {
        private readonly IPresentationCommand command;

        public VpnSeparatorTrayViewModel()
        {
            // An empty command is used instead of null, so Command always returns an object.
            command = new DelegateCommand(() => { });
        }

        public int Order
        {
            get
            {
                return 23;
            }
        }

        public string IconKey
        {
            get
            {
                return String.Empty;
            }
        }

        public string Description
        {
            get
            {
                return String.Empty;
            }
        }

        public IPresentationCommand Command
        {
            get
            {
                return command;
            }
        }
    }
}
