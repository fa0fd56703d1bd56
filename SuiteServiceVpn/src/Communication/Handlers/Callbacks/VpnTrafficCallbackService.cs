/*
 * Reports user traffic statistics to RPC clients. The constructor registers a factory that asks
 * IUserTrafficService for grouped statistics. Initialize subscribes to TrafficStatisticsChanged so
 * that each change calls Send, and Dispose unsubscribes before disposing the registration.
 */
using Suite.Common.Vpn.Communication.Callbacks;
using Suite.Service.Communication.Handlers;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Rpc.Server;
using Foundation.Vpn.BandwidthLimit;

namespace Suite.Service.Vpn.Communication.Handlers.Callbacks
{
    [ExportAs(typeof(ICallbackService))]
    internal sealed class VpnTrafficCallbackService : ICallbackService
    {
        private readonly IUserTrafficService userTrafficService;
        private readonly ICallbackRegistration callbackRegistration;

        public VpnTrafficCallbackService(IUserTrafficService userTrafficService, ICallbackRegistrar callbackRegistrar)
        {
            Check.NotNull(userTrafficService, nameof(userTrafficService));
            Check.NotNull(callbackRegistrar, nameof(callbackRegistrar));
            this.userTrafficService = userTrafficService;
            callbackRegistration = callbackRegistrar.Register(CreatedVpnTrafficCallback);
        }

        public void Initialize()
        {
            userTrafficService.TrafficStatisticsChanged += TrafficStatisticsChanged;
        }

        public void Dispose()
        {
            userTrafficService.TrafficStatisticsChanged -= TrafficStatisticsChanged;
            callbackRegistration.Dispose();
        }

        /// <summary>
        /// The UserTrafficStatistics array in the event is ignored; clients receive the grouped
        /// view built by the factory instead of this raw array.
        /// </summary>
        private void TrafficStatisticsChanged(object sender, Foundation.Common.ValueEventArgs<UserTrafficStatistics[]> e)
        {
            callbackRegistration.Send();
        }

        private VpnTrafficCallback CreatedVpnTrafficCallback()
        {
            // GetGroupedTrafficStatistics is called each time a callback is built, so the result
            // reflects the service's state at that moment.
            return new VpnTrafficCallback
            {
                Traffic = userTrafficService.GetGroupedTrafficStatistics()
            };
        }
    }
}
