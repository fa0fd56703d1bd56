using Microsoft.Deployment.WindowsInstaller;

namespace Calvotor.Sdk.Setup.Actions.Actions
{
    /// <summary>
    /// One installer action run by ActionBootstrapper; OperationName labels its log lines.
    /// </summary>
    public interface ICustomAction
    {
        string OperationName { get; }

        ActionResult Execute();
    }
}
