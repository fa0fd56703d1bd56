// Stand-in for the VPN SDK's Hydra configuration (UnifiedSDK.Tunnel.Model.Tunnel.Hydra.Config).
namespace UnifiedSDK.Tunnel.Model.Tunnel.Hydra.Config
{
    public class HydraConfiguration
    {
        public HydraConfiguration(string configuration)
        {
            Configuration = configuration;
        }

        /// <summary>The configuration text as given.</summary>
        public string Configuration { get; }
    }
}
