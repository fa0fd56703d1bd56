// Stand-in for the VPN SDK's entry point (UnifiedSDK.Tunnel.SdkProvider): the backend provider,
// the tunnel and its notifications, and the tunnel's firewall modules.
using System;
using UnifiedSDK.Core;
using UnifiedSDK.Tunnel.Model.Exceptions;
using UnifiedSDK.Tunnel.Model.Tunnel;
using UnifiedSDK.Tunnel.Model.Tunnel.Firewall.Modules;

namespace UnifiedSDK.Tunnel
{
    public static class SdkProvider
    {
        private static readonly object Sync = new object();
        private static BackendProvider backendProvider;
        private static TunnelProvider tunnelProvider;
        private static FirewallProvider firewall;

        public static bool IsInitialized
        {
            get { lock (Sync) { return backendProvider != null; } }
        }

        /// <summary>
        /// Sets the SDK up; a second call replaces the backend provider and keeps the tunnel.
        /// </summary>
        public static void Initialize(SdkConfiguration configuration)
        {
            if (configuration == null) throw new ArgumentNullException(nameof(configuration));
            if (configuration.BackendAddress == null) throw new ArgumentException("The backend address is missing.", nameof(configuration));

            lock (Sync)
            {
                firewall ??= new FirewallProvider();
                tunnelProvider ??= new TunnelProvider(firewall);
                backendProvider = new BackendProvider(configuration);
            }
        }

        public static BackendProvider BackendProvider => Get(ref backendProvider);

        public static ITunnelProvider TunnelProvider => Get(ref tunnelProvider);

        public static ITunnelNotifications Notifications => Get(ref tunnelProvider);

        public static FirewallProvider Firewall => Get(ref firewall);

        private static T Get<T>(ref T field) where T : class
        {
            lock (Sync)
            {
                return field ?? throw new NotInitializedException("The SDK is not initialized.");
            }
        }
    }
}
