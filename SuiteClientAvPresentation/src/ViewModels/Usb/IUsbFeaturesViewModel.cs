/*
 * Exposes four settable USB blocking flags for total, access, write and execute blocking, with
 * commands to go back or apply the settings.
 */
using System.ComponentModel;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Av.Presentation.ViewModels.Usb
{
    public interface IUsbFeaturesViewModel : IViewModel, ICleanableComponent, INotifyPropertyChanged, INotifyPropertySet
    {
        /// <summary>
        /// Each flag is an independent bool, and this interface states no rule for combining them.
        /// </summary>
        bool IsTotalBlock { get; set; }

        bool IsAccessBlock { get; set; }

        bool IsWriteBlock { get; set; }

        bool IsExecuteBlock { get; set; }

        IPresentationCommand BackCommand { get; }

        IPresentationCommand ApplySettingsCommand { get; }
    }
}
