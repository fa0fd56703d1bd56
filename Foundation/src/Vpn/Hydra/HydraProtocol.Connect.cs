using System;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Networking;
using Foundation.ExtProc.Hydra;
using NLog;

namespace Foundation.Vpn.Hydra
{
    internal partial class HydraProtocol
    {
        /// <summary>
        /// Connects an attempt: checks it and its adapter, launches the tunnel process, sets its
        /// network device up with a suggested configuration, opens the firewall for it and starts
        /// it. Anything that fails ends the process again.
        /// </summary>
        public virtual async Task<IVpnConnection> ConnectAsync(
            [NotNull] IVpnConnectionAttemptInfo connectionAttemptInfo,
            [NotNull] IVpnConnectionLogConsumer connectionLogConsumer,
            [NotNull] IVpnOperationDurationTracker durationMeter,
            CancellationToken cancellationToken)
        {
            // The null checks run before the try block, so the log consumer is not completed when
            // one of them fails.
            Check.NotNull(connectionAttemptInfo, nameof(connectionAttemptInfo));
            Check.NotNull(connectionLogConsumer, nameof(connectionLogConsumer));
            Check.NotNull(durationMeter, nameof(durationMeter));

            // Fixed to TunTap, so CheckNetworkAdapterState always requires an indexed adapter and
            // the device is set up through its adapter id.
            const NetworkAdapterType networkAdapterType = NetworkAdapterType.TunTap;
            var configuration = ExtractHydraConfiguration(connectionAttemptInfo);
            MelraDor host = null;
            HydraFirewallRuleProducer firewallRuleProducer = null;

            try
            {
                await ValidateBeforeConnectAsync(connectionAttemptInfo, configuration).ConfigureAwait(false);
                // The configuration's own Validate runs after any checks a derived protocol adds.
                configuration.Validate();

                var adapter = await CheckNetworkAdapterState(durationMeter, connectionAttemptInfo.NetworkAdapter, networkAdapterType).ConfigureAwait(false);

                durationMeter.TrackOperationStart("Configuration suggestion duration");
                var suggestion = await _networkInterfaceConfiguration.SuggestConfigurationAsync(adapter, networkAdapterType, cancellationToken).ConfigureAwait(false);

                durationMeter.TrackOperationStart("Vpn.Launch");
                var launched = await _hydraLauncher.Launch().ConfigureAwait(false);
                // Until MelraDor.Connect succeeds, nothing owns the launched process. A failure
                // signals it to stop and disposes it here.
                try
                {
                    host = MelraDor.Connect(launched);
                }
                catch
                {
                    launched.StopEvent.Set();
                    launched.Dispose();
                    throw;
                }

                var deviceInfo = InitNetworkDevice(host, configuration, adapter.Index, suggestion, durationMeter, networkAdapterType, cancellationToken);
                // The firewall is opened after the device exists and before the host starts.
                firewallRuleProducer = new HydraFirewallRuleProducer(host, deviceInfo, _firewallRules);

                durationMeter.TrackOperationStart("Vpn.Start");
                await ConnectHostAsync(host, cancellationToken).ConfigureAwait(false);

                FillProtocolVersion(host, connectionAttemptInfo);
                FillConnectionLog(host, connectionLogConsumer);

                var info = new HydraConnectionInfo(host, deviceInfo, connectionAttemptInfo, suggestion, HydraRoutes(connectionAttemptInfo));
                var connection = new HydraConnection(host, info, firewallRuleProducer);
                // Ownership moves to the connection. Clearing these keeps the finally block from
                // disposing them.
                host = null;
                firewallRuleProducer = null;
                return connection;
            }
            catch
            {
                // The log is read from the host before the finally block disposes it.
                if (host != null)
                {
                    FillConnectionLog(host, connectionLogConsumer);
                }

                throw;
            }
            finally
            {
                // Firewall rules are withdrawn before the host is disposed.
                firewallRuleProducer?.Dispose();
                host?.Dispose();
                connectionLogConsumer.Complete();
            }
        }
    }

    /// <summary>
    /// A running Hydra tunnel: disconnecting asks the tunnel process to quit and waits for it;
    /// the process ending on its own breaks the connection.
    /// </summary>
    internal sealed class HydraConnection : IVpnConnection
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private static readonly TimeSpan QuitTimeout = TimeSpan.FromSeconds(10);
        private readonly MelraDor host;
        private readonly HydraConnectionInfo info;
        private readonly HydraFirewallRuleProducer firewallRuleProducer;
        /// <summary>
        /// Set to 1 by DisconnectAsync or Dispose and never reset. Once set, Broken is no longer
        /// raised.
        /// </summary>
        private int disconnecting;
        private bool disposed;

        public HydraConnection(MelraDor host, HydraConnectionInfo info, HydraFirewallRuleProducer firewallRuleProducer)
        {
            this.host = host;
            this.info = info;
            this.firewallRuleProducer = firewallRuleProducer;

            host.ErrorOccurred += OnErrorOccurred;
            // The continuation also runs after Dispose, but the disconnecting flag then keeps it
            // from raising Broken.
            host.Exhausted.ContinueWith(_ => OnBroken("The tunnel process ended."), TaskScheduler.Default);
        }

        public event EventHandler<ConnectionBrokenEventArgs> Broken;

        public IVpnConnectionInfo Info => info;

        public async Task DisconnectAsync(Reason reason)
        {
            Interlocked.Exchange(ref disconnecting, 1);
            Logger.Trace("Disconnecting Hydra: {0}", reason?.Name);

            host.Quit(0);
            // Waits for the process to end, but for at most QuitTimeout (10 seconds). Hitting the
            // timeout returns without an error.
            await Task.WhenAny(host.Exhausted, Task.Delay(QuitTimeout)).ConfigureAwait(false);
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }

            disposed = true;
            Interlocked.Exchange(ref disconnecting, 1);
            host.ErrorOccurred -= OnErrorOccurred;
            info.Dispose();
            // Firewall rules are withdrawn before the host is disposed, the same order as in
            // ConnectAsync.
            firewallRuleProducer.Dispose();
            host.Dispose();
        }

        private void OnErrorOccurred(object sender, ValueEventArgs<OperationalError> e) => OnBroken("Tunnel error " + (int)e.Value);

        private void OnBroken(string message)
        {
            if (Volatile.Read(ref disconnecting) == 0)
            {
                Broken?.Invoke(this, new ConnectionBrokenEventArgs(true, message));
            }
        }
    }
}
