using Foundation.Annotations;
using Foundation.Firewall.Events;
using Foundation.NetFilterSdk.Interop;

namespace Foundation.Firewall.NetFilter
{
    /// <summary>
    /// Receives the driver's IP packets, raises them through the firewall's IP events and passes
    /// them on unchanged.
    /// </summary>
    internal sealed class NetFilterSdkIPEventHandler : NF_IPEventHandler
    {
        private readonly INetFilterSdkService service;
        private readonly IIPEventsInternal ipEvents;

        internal NetFilterSdkIPEventHandler(INetFilterSdkService service, IIPEventsInternal ipEvents)
        {
            this.service = Check.NotNull(service, nameof(service));
            this.ipEvents = Check.NotNull(ipEvents, nameof(ipEvents));
        }

        public void ipReceive(System.IntPtr buf, int len, ref NF_IP_PACKET_OPTIONS options)
        {
            // A ref parameter cannot be captured by a lambda, so the options are copied into a
            // local first.
            var packetOptions = options;
            // The event is raised before the packet goes back to the driver. Handlers see a copy,
            // and the driver is handed the original buffer, so handlers cannot change what is
            // passed on.
            NetFilterSdkEventHandler.Run(nameof(ipReceive), () => ipEvents.OnIPReceive(new NetFilterSdkIPEventParameters(NetFilterSdkEventHandler.Copy(buf, len))));
            NetFilterSdkEventHandler.Run(nameof(service.IPPostReceive), () => service.IPPostReceive(buf, len, packetOptions));
        }

        public void ipSend(System.IntPtr buf, int len, ref NF_IP_PACKET_OPTIONS options)
        {
            var packetOptions = options;
            NetFilterSdkEventHandler.Run(nameof(ipSend), () => ipEvents.OnIPSend(new NetFilterSdkIPEventParameters(NetFilterSdkEventHandler.Copy(buf, len))));
            NetFilterSdkEventHandler.Run(nameof(service.IPPostSend), () => service.IPPostSend(buf, len, packetOptions));
        }
    }
}
