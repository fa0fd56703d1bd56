using System.ComponentModel;

using Foundation.Common.Collections;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    /// <summary>
    ///     Provides the base contract for the view model that represents a list of sessions
    ///     of the vpn service.
    /// </summary>
    public interface IVpnSessionsHistoryViewModel : IViewModel, ICleanableComponent, INotifyPropertyChanged, INotifyPropertySet
    {
#region Properties

        /// <summary>
        ///     Gets the latest available sessions, if any.
        /// </summary>
        IObservableReadOnlyCollection<IVpnSessionInfoItemViewModel> Sessions
        {
            // Observable and read only, so the view can follow changes but cannot alter the list.
            get;
        }

        /// <summary>
        ///     Gets the traffic view model.
        /// </summary>
        IVpnTrafficViewModel TrafficViewModel
        {
            // Traffic figures and chart series shown with the session history.
            get;
        }

#endregion
    }
}
