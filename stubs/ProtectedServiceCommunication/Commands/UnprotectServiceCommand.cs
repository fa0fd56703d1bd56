// Stands in for the SDK's unprotect command (Calvotor.Sdk.ProtectedService.Communication).
namespace Calvotor.Sdk.ProtectedService.Communication.Commands
{
    /// <summary>
    /// Asks the protected service to drop the protection of a service, so that it can be stopped
    /// and deleted.
    /// </summary>
    public sealed class UnprotectServiceCommand : Command
    {
        public UnprotectServiceCommand(string serviceName)
        {
            ServiceName = serviceName;
        }

        public string ServiceName { get; }
    }
}
