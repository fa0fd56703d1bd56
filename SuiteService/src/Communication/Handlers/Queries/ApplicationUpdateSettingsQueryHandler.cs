/*
 * Answers an update-settings query with the current auto-update flag from the injected settings
 * object; neither the query's contents nor the caller identity is used.
 */
namespace Suite.Service.Communication.Handlers.Queries
{
    using System.Threading.Tasks;
    using Suite.Common.Communication.Queries;
    using Suite.Service.Settings;
    using Foundation.Annotations;
    using Foundation.Rpc;
    using Foundation.Rpc.Server;

    internal sealed class ApplicationUpdateSettingsQueryHandler : Handler<Query, ApplicationUpdateSettingsQuery>, IQueryHandler
    {
        private readonly IApplicationUpdateSettings _updateSettings;

        public ApplicationUpdateSettingsQueryHandler(IApplicationUpdateSettings updateSettings)
        {
            Check.NotNull(updateSettings, nameof(updateSettings));

            _updateSettings = updateSettings;
        }

        /// <summary>
        /// Completes synchronously. The cast to Response is needed because Task&lt;T&gt; is
        /// invariant, so Task.FromResult must produce Task&lt;Response&gt; to match the return
        /// type.
        /// </summary>
        public Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity) =>
            Task.FromResult((Response)new ApplicationUpdateSettingsResponse
            {
                AutoUpdateEnabled = _updateSettings.AutoUpdateEnabled
            });
    }
}
