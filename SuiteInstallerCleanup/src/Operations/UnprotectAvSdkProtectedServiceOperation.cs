using System;
using System.Threading;
using Calvotor.Sdk.ProtectedService.Communication.Client;
using Calvotor.Sdk.ProtectedService.Communication.Commands;
using Foundation.Annotations;
using Foundation.SystemInstallation.Executor;
using Microsoft.Extensions.Logging;

namespace Suite.Installer.Cleanup.Operations
{
    /// <summary>
    /// Asks the SDK's protected service to drop the protection of the antivirus SDK service, so
    /// that the steps after it can stop and delete that service. A refusal or no answer within the
    /// timeout throws.
    /// </summary>
    internal sealed class UnprotectAvSdkProtectedServiceOperation : OperationBase
    {
        private static readonly TimeSpan CommandTimeout = TimeSpan.FromSeconds(10);

        private readonly ILogger _logger;
        private readonly IProtectedServiceClient _protectedServiceClient;
        private readonly ISystemChangesExecutor _systemChangesExecutor;

        public UnprotectAvSdkProtectedServiceOperation(
            ILogger<UnprotectAvSdkProtectedServiceOperation> logger,
            IProtectedServiceClient protectedServiceClient,
            ISystemChangesExecutor systemChangesExecutor)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(protectedServiceClient, nameof(protectedServiceClient));
            Check.NotNull(systemChangesExecutor, nameof(systemChangesExecutor));

            _logger = logger;
            _protectedServiceClient = protectedServiceClient;
            _systemChangesExecutor = systemChangesExecutor;
        }

        protected override void ExecuteCore()
        {
            _systemChangesExecutor.Execute(() =>
            {
                using var cancellationTokenSource = new CancellationTokenSource(CommandTimeout);
                var result = _protectedServiceClient
                    .SendMessage(new UnprotectServiceCommand(Defs.AvSdkServiceName), cancellationTokenSource.Token)
                    .GetAwaiter()
                    .GetResult();
                result.EnsureSuccess();
                _logger.LogInformation("Protection of {ServiceName} removed", Defs.AvSdkServiceName);
            });
        }
    }
}
