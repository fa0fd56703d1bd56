// Stand-in for the VPN SDK's Hydra session info (UnifiedSDK.Tunnel.Model.Tunnel.Hydra).
using System;

namespace UnifiedSDK.Tunnel.Model.Tunnel.Hydra
{
    public class HydraSessionInfo
    {
        public Guid? SessionId { get; set; }

        public string ProtocolVersion { get; set; }
    }
}
