/*
 * Detects whether the machine runs a server edition of Windows and publishes the answer as the
 * IsServerOs installer property for later steps to read.
 */
using Microsoft.Deployment.WindowsInstaller;

namespace Calvotor.Sdk.Setup.Actions.Actions
{
    internal sealed class CheckIsServerOsAction
        : CustomActionBase
    {
        private readonly IPropertiesResolver _propertiesResolver;

        public CheckIsServerOsAction(IPropertiesResolver propertiesResolver, ILogger logger)
            : base(logger, propertiesResolver)
        {
            _propertiesResolver = propertiesResolver;
        }

        protected override ActionResult ExecuteCore()
        {
            var isServerOs = Environment.IsServerOs();
            Logger.Log("Windows Server: {0}", isServerOs);
            // The property holds "1" on a server system and "0" otherwise, so it is set in both
            // cases rather than left empty when false.
            var serverOsProperty = isServerOs ? "1" : "0";
            _propertiesResolver["IsServerOs"] = serverOsProperty;
            return ActionResult.Success;
        }
    }
}
