using System;
using Foundation.Annotations;
using Foundation.Common.Threading;
using Foundation.Composition;
using Foundation.Rpc.Client;
using NLog;
using Suite.Common.Communication.Commands;

namespace Suite.Client.Communication
{
    /// <summary>
    /// Sends the service a heartbeat at a fixed interval for as long as the client runs. The first
    /// heartbeat opens the connection to the service, and after a drop the next one opens it again.
    /// </summary>
    internal sealed class HeartbeatService : IContainerScopeService, IDisposable
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private static readonly TimeSpan Interval = TimeSpan.FromSeconds(5);

        private readonly IServiceManagement _serviceManagement;
        private readonly TimerSafe _timer;

        public HeartbeatService(IServiceManagement serviceManagement)
        {
            Check.NotNull(serviceManagement, nameof(serviceManagement));

            _serviceManagement = serviceManagement;
            _timer = new TimerSafe();
        }

        public void Initialize()
        {
            _timer.Initialize(SendHeartbeat);
            _timer.Change(TimeSpan.Zero, Interval);
        }

        public void Dispose()
        {
            _timer.Dispose();
        }

        private void SendHeartbeat()
        {
            try
            {
                _serviceManagement.Execute(new HeartbeatCommand());
            }
            catch (ServiceCommunicationException exception)
            {
                // The service is not there yet or went away; the next heartbeat tries again.
                Logger.Trace(exception, "Heartbeat not delivered");
            }
        }
    }
}
