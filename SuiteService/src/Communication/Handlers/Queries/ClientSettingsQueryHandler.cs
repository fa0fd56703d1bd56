/*
 * Answers a client-settings query by loading the settings for the calling client's identity and
 * copying the run-on-Windows-launch flag into the response.
 */
namespace Suite.Service.Communication.Handlers.Queries
{
    using System.Threading.Tasks;
    using Suite.Common.Communication.Queries;
    using Suite.Service.Settings;
    using Foundation.Annotations;
    using Foundation.Rpc;
    using Foundation.Rpc.Server;

    internal sealed class ClientSettingsQueryHandler : Handler<Query, ClientSettingsQuery>, IQueryHandler
    {
        private readonly IClientSettingsService _clientSettingsService;

        public ClientSettingsQueryHandler(IClientSettingsService clientSettingsService)
        {
            Check.NotNull(clientSettingsService, nameof(clientSettingsService));

            _clientSettingsService = clientSettingsService;
        }

        public Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity)
        {
            // The settings object is disposable, so it is read and disposed within this block;
            // only the copied boolean leaves it.
            using (var settings = _clientSettingsService.GetSettings(callerIdentity.ToClientIdentity()))
            {
                var response = new ClientSettingsResponse
                {
                    RunOnWindowsLaunch = settings.RunOnWindowsLaunch
                };

                // Returning inside the using block still disposes the settings before the
                // already-completed task reaches the caller.
                return Task.FromResult((Response)response);
            }
        }
    }
}
