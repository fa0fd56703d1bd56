/*
 * Wraps one VpnSessionInfo record as a bindable item with four properties: connection type,
 * network name, duration and end time. The constructor and later refreshes both go through Update,
 * which copies each field through a private setter into SetProperty. The owning history list
 * treats an item whose EndTime is null as the running session and refreshes that same instance in
 * place.
 */
using Foundation.Annotations;
using Foundation.Sdk.Presentation.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Common;
using Suite.Common.Vpn;
using Suite.Common.Vpn.Statistics;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    [NonComposable]
    internal sealed class VpnSessionInfoItemViewModel : ViewModel, IVpnSessionInfoItemViewModel
    {
        private InternetConnectionType mConnectionType;
        private string mNetworkName;
        private System.TimeSpan mDuration;
        private System.DateTimeOffset? mEndTime;

        public VpnSessionInfoItemViewModel(VpnSessionInfo source)
        {
            // Gives the field a non-null starting value before Update passes it to SetProperty for
            // the first time.
            mNetworkName = string.Empty;
            Update(source);
        }

        public InternetConnectionType ConnectionType
        {
            get => mConnectionType;
            private set => SetProperty(ref mConnectionType, value, propertyName: nameof(ConnectionType));
        }

        public string NetworkName
        {
            get => mNetworkName;
            private set => SetProperty(ref mNetworkName, value, propertyName: nameof(NetworkName));
        }

        public System.TimeSpan Duration
        {
            get => mDuration;
            private set => SetProperty(ref mDuration, value, propertyName: nameof(Duration));
        }

        public System.DateTimeOffset? EndTime
        {
            get => mEndTime;
            private set => SetProperty(ref mEndTime, value, propertyName: nameof(EndTime));
        }

        /// <summary>
        /// Each assignment goes through a private setter and SetProperty, so one object can be
        /// refreshed many times rather than replaced.
        /// </summary>
        public void Update(VpnSessionInfo source)
        {
            // A null source is rejected before any property changes, so a failed call leaves the
            // item unchanged.
            Check.NotNull(source, nameof(source));

            ConnectionType = source.ConnectionType;
            NetworkName = source.NetworkName;
            Duration = source.Duration;
            EndTime = source.EndTime;
        }
    }
}
