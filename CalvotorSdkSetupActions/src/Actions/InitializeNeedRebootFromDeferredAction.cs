/*
 * Copies the reboot flag from INeedRebootProvider into the NeedReboot installer property, logging
 * the value it found.
 */
using Calvotor.Sdk.Setup.Actions.Reboot;
using Microsoft.Deployment.WindowsInstaller;

namespace Calvotor.Sdk.Setup.Actions.Actions
{
    internal class InitializeNeedRebootFromDeferredAction
        : CustomActionBase
    {
        private readonly ILogger _logger;
        private readonly IPropertiesResolver _propertiesResolver;
        private readonly INeedRebootProvider _needRebootProvider;

        public InitializeNeedRebootFromDeferredAction(ILogger logger,
            IPropertiesResolver propertiesResolver,
            INeedRebootProvider needRebootProvider)
            : base(logger, propertiesResolver)
        {
            _logger = logger;
            _propertiesResolver = propertiesResolver;
            _needRebootProvider = needRebootProvider;
        }

        protected override ActionResult ExecuteCore()
        {
            var needReboot = _needRebootProvider.NeedReboot;
            _logger.Log("Need reboot: {0}", needReboot);
            // True becomes "1" and false becomes an empty string, which clears a Windows Installer
            // property. A condition on NeedReboot is therefore false unless a reboot is needed.
            _propertiesResolver["NeedReboot"] = needReboot ? "1" : string.Empty;
            return ActionResult.Success;
        }
    }
}
