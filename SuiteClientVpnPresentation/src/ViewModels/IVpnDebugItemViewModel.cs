using System.ComponentModel;

using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;

using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    /// <summary>
    ///     Provides the base contract for the debug information view models of the VPN.
    /// </summary>
    public interface IVpnDebugItemViewModel : IDebugItemViewModel, ICleanableComponent, INotifyPropertyChanged, INotifyPropertySet
    {
#region Properties

        /// <summary>
        ///     Gets the current public IP address.
        /// </summary>
        string CurrentIpAddress
        {
            // Public IP address exposed as text for the debug view, in addition to what
            // IDebugItemViewModel provides.
            get;
        }

#endregion
    }
}
