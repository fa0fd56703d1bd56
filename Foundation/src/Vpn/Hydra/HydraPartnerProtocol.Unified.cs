using System;
using System.Threading;
using System.Threading.Tasks;
using Foundation.ExtProc.Hydra;
using UnifiedSDK.Tunnel;
using UnifiedSDK.Tunnel.Model.Tunnel.Hydra;

namespace Foundation.Vpn.Hydra
{
    internal sealed partial class HydraPartnerProtocol
    {
        /// <summary>Added to the product name to name the tunnel adapter.</summary>
        private const string AdapterNameSuffix = " Adapter";

        /// <summary>
        /// Connects a unified attempt through the partner SDK's tunnel: the firewall is opened for
        /// the tunnel and its sockets, the tunnel's protected sockets are registered, then the
        /// tunnel starts. Disconnecting or disposing the connection undoes both.
        /// </summary>
        private async Task<IVpnConnection> ConnectWithNewUnifiedModelAsync(IVpnConnectionAttemptInfo connectionAttemptInfo,
            IVpnConnectionLogConsumer connectionLogConsumer, IVpnOperationDurationTracker durationMeter,
            CancellationToken cancellationToken)
        {
            var configuration = ExtractHydraConfiguration(connectionAttemptInfo);
            // Both start null, so the finally block disposes only what was actually created before
            // a failure.
            HydraPartnerFirewallRulesProducer firewallRules = null;
            IDisposable socketFactoryRegistration = null;

            try
            {
                await ValidateBeforeConnectAsync(connectionAttemptInfo, configuration).ConfigureAwait(false);

                var suggestion = await SuggestConfigurationAsync(connectionAttemptInfo, durationMeter, cancellationToken).ConfigureAwait(false);
                var parameters = await InitializeTunnel(configuration, suggestion, connectionAttemptInfo).ConfigureAwait(false);

                var tunnel = SdkProvider.TunnelProvider;
                var notifications = SdkProvider.Notifications;

                // The firewall rules and the socket factory are in place before StartTunnel, so
                // the tunnel's first sockets can already use them.
                firewallRules = new HydraPartnerFirewallRulesProducer(notifications, _pathProvider, FirewallRules);
                socketFactoryRegistration = SocketFactoryRegistrar.Register(new HydraPartnerSocketFactory(tunnel));

                durationMeter.TrackOperationStart("Partner.StartTunnel");
                try
                {
                    tunnel.StartTunnel(parameters, cancellationToken);
                }
                catch (Exception)
                {
                    // A failed start dismisses the suggestion. It is confirmed only once
                    // StartTunnel has returned.
                    suggestion.Dismiss();
                    throw;
                }

                suggestion.Confirm();

                var cleanup = CreateCleanup(firewallRules, socketFactoryRegistration);
                var connection = new HydraPartnerConnection(tunnel, notifications, connectionAttemptInfo, suggestion, new HydraSessionInfo(), cleanup);
                // The connection now owns the cleanup, so clearing these keeps the finally block
                // from releasing them.
                firewallRules = null;
                socketFactoryRegistration = null;
                return connection;
            }
            catch (ExtProcException exception)
            {
                // Only ExtProcException is wrapped in VpnException; every other exception
                // propagates unchanged.
                throw new VpnException(exception.Message, exception);
            }
            finally
            {
                socketFactoryRegistration?.Dispose();
                firewallRules?.Dispose();
                // The log consumer is completed on success and on failure alike.
                connectionLogConsumer.Complete();
            }
        }

        /// <summary>
        /// Releases the firewall rules and the socket factory once, however often it runs.
        /// </summary>
        private static Action CreateCleanup(IDisposable firewallRules, IDisposable socketFactoryRegistration)
        {
            var done = 0;
            return () =>
            {
                // Interlocked.Exchange lets only the first of several concurrent calls dispose.
                if (Interlocked.Exchange(ref done, 1) == 0)
                {
                    // Disposal runs in the reverse order of creation: the socket factory first,
                    // then the firewall rules.
                    socketFactoryRegistration.Dispose();
                    firewallRules.Dispose();
                }
            };
        }
    }
}
