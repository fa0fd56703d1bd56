// Stands in for the SDK's protected-service client contract (Calvotor.Sdk.ProtectedService.Communication).
using System.Threading;
using System.Threading.Tasks;
using Calvotor.Sdk.ProtectedService.Communication.Commands;

namespace Calvotor.Sdk.ProtectedService.Communication.Client
{
    public interface IProtectedServiceClient
    {
        Task<CommandResult> SendMessage(Command command, CancellationToken cancellationToken);
    }
}
