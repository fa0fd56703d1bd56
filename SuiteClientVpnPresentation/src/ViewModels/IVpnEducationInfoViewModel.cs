using System.ComponentModel;

using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    /// <summary>
    ///     Base interface for the education information view model for the IVpn service.
    /// </summary>
    public interface IVpnEducationInfoViewModel : IViewModel, ICleanableComponent, INotifyPropertyChanged, INotifyPropertySet
    {
#region Properties

        /// <summary>
        ///     Gets a value indicating whether the educational message should be visible or not.
        /// </summary>
        /// <value>True if the educational message should be visible; otherwise, false.</value>
        bool IsActive
        {
            // Controls the visibility of the educational message.
            get;
        }

        /// <summary>
        ///     Gets the command to execute.
        /// </summary>
        /// <value>The command to execute.</value>
        IPresentationCommand Command
        {
            // Single command of the educational message; what it does is left to the
            // implementation.
            get;
        }

#endregion
    }
}
