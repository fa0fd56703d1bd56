// Stands in for the SDK's command base (Calvotor.Sdk.ProtectedService.Communication).
namespace Calvotor.Sdk.ProtectedService.Communication.Commands
{
    /// <summary>
    /// A request to the protected service; it is sent under its type name with its properties.
    /// </summary>
    public abstract class Command
    {
    }
}
