using System;
using System.ComponentModel;

using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;

using Suite.Common.Vpn;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    /// <summary>
    ///     Provides the base contract for the view that represents the details of a single 
    ///     session of the vpn service.
    /// </summary>
    public interface IVpnSessionInfoItemViewModel : IViewModel, ICleanableComponent, INotifyPropertyChanged, INotifyPropertySet
    {
#region Properties

        /// <summary>
        ///     Gets the type of the connection used.
        /// </summary>
        InternetConnectionType ConnectionType
        {
            // Connection type taken from the shared VPN types.
            get;
        }

        /// <summary>
        ///     Gets the name of the network used.
        /// </summary>
        /// <value>The name of the network.</value>
        string NetworkName
        {
            get;
        }

        /// <summary>
        ///     Gets the duration of the session.
        /// </summary>
        /// <value>The duration of the session.</value>
        TimeSpan Duration
        {
            // Length of the session as a TimeSpan.
            get;
        }

        /// <summary>
        ///     Gets the end time of the session.
        /// </summary>
        DateTimeOffset? EndTime
        {
            // Nullable, so a session may have no end time, and consumers must handle the null
            // case.
            get;
        }

#endregion
    }
}
