/*
 * Fetches a device hash from the service with a parameterless query. Communication failures are
 * logged at trace level and rethrown as an AuthorizationException.
 */
using System;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Rpc.Client;
using NLog;
using Suite.Common.Communication.Queries;

namespace Suite.Client.Account
{
    [Export(typeof(IEliteDeviceHashService))]
    internal sealed class EliteDeviceHashService : IEliteDeviceHashService
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private IServiceManagement _serviceManagement;

        [ImportingConstructor]
        public EliteDeviceHashService(IServiceManagement serviceManagement)
        {
            _serviceManagement = Check.NotNull(serviceManagement, nameof(serviceManagement));
        }

        public async Task<string> GetDeviceHash()
        {
            var query = new EliteDeviceHashQuery();

            try
            {
                var response = await _serviceManagement.RequestAsync(query).ConfigureAwait(false);
                return response.DeviceHash;
            }
            catch (ServiceCommunicationException ex)
            {
                Logger.Trace(ex, CultureInfo.InvariantCulture, "Failed to get Device Hash");
                // Callers see AuthorizationException, never ServiceCommunicationException. The
                // original exception is kept as the inner exception.
                throw new AuthorizationException("DeviceHashError", ex);
            }
        }
    }
}
