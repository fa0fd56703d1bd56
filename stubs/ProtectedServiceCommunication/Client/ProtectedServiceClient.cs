// Stands in for the SDK's protected-service client (Calvotor.Sdk.ProtectedService.Communication).
using System;
using System.Threading;
using System.Threading.Tasks;
using Calvotor.Sdk.ProtectedService.Communication.Commands;
using Calvotor.Sdk.ProtectedService.Communication.Common.Ipc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Calvotor.Sdk.ProtectedService.Communication.Client
{
    /// <summary>
    /// Sends a command as JSON ({"Command": type name, "Arguments": properties}) and reads the
    /// answer as a CommandResult.
    /// </summary>
    public sealed class ProtectedServiceClient : IProtectedServiceClient
    {
        private readonly IIpcClient _ipcClient;

        public ProtectedServiceClient(IIpcClient ipcClient)
        {
            _ipcClient = ipcClient ?? throw new ArgumentNullException(nameof(ipcClient));
        }

        public async Task<CommandResult> SendMessage(Command command, CancellationToken cancellationToken)
        {
            if (command is null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            var request = new JObject
            {
                ["Command"] = command.GetType().Name,
                ["Arguments"] = JObject.FromObject(command),
            };
            var answer = await _ipcClient.SendAsync(request.ToString(Formatting.None), cancellationToken).ConfigureAwait(false);
            return JsonConvert.DeserializeObject<CommandResult>(answer)
                ?? throw new InvalidOperationException("The protected service gave an empty answer.");
        }
    }
}
