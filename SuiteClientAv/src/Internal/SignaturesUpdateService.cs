/*
 * Asks the background service, through the injected IServiceManagement, to check for signature
 * updates by sending a CheckUpdateCommand; the service reference is set once in the constructor
 * and must not be null.
 */
namespace Suite.Client.Av.Internal
{
    using System;
    using System.Threading.Tasks;
    using Foundation.Annotations;
    using Foundation.Common;
    using Foundation.Rpc;
    using Foundation.Rpc.Client;
    using Suite.Common.Av.Communication.Commands;

    internal class SignaturesUpdateService : ISignaturesUpdateService
    {
        private readonly IServiceManagement serviceManagement;

        public SignaturesUpdateService(IServiceManagement serviceManagement)
        {
            Check.NotNull(serviceManagement, nameof(serviceManagement));

            this.serviceManagement = serviceManagement;
        }

        public async Task CheckForUpdates()
        {
            try
            {
                // A ServiceCommunicationException is caught and ignored, so the returned task
                // completes normally when the service cannot be reached; any other exception still
                // reaches the caller.
                await serviceManagement.ExecuteAsync(new CheckUpdateCommand()).ConfigureAwait(false);
            }
            catch (ServiceCommunicationException)
            {
            }
        }
    }
}
