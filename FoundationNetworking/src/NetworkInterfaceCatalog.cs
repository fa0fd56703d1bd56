/*
 * Wraps the platform's network interface enumeration so that a NetworkInformationException is
 * logged and turned into an empty sequence instead of reaching the caller.
 */
using NLog;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Foundation.Networking
{
    internal sealed class NetworkInterfaceCatalog : INetworkInterfaceCatalog
    {
        // logger

        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        // interface methods

        public IEnumerable<NetworkInterface> GetAllNetworkInterfaces()
        {
            try
            {
                return NetworkInterface.GetAllNetworkInterfaces();
            }
            catch (NetworkInformationException exception)
            {
                Logger.Error(exception, @"Could not retrieve all network interfaces.");
                // Callers cannot tell a failed query from a machine with no interfaces, so lookups
                // built on this find nothing rather than fail.
                return Enumerable.Empty<NetworkInterface>();
            }
        }
    }
}
