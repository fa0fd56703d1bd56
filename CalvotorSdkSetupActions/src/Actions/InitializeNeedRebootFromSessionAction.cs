/*
 * Sets the NeedReboot property from the installer session's own RebootAtEnd run mode, using the
 * same "1"-or-empty convention as InitializeNeedRebootFromDeferredAction.
 */
using Microsoft.Deployment.WindowsInstaller;

namespace Calvotor.Sdk.Setup.Actions.Actions
{
    internal class InitializeNeedRebootFromSessionAction
        : CustomActionBase
    {
        private readonly ILogger _logger;
        private readonly IPropertiesResolver _propertiesResolver;
        private readonly ISession _session;

        public InitializeNeedRebootFromSessionAction(ILogger logger,
            IPropertiesResolver propertiesResolver,
            ISession session)
            : base(logger, propertiesResolver)
        {
            _logger = logger;
            _propertiesResolver = propertiesResolver;
            _session = session;
        }

        protected override ActionResult ExecuteCore()
        {
            // RebootAtEnd is true when the session has already scheduled a reboot for the end of
            // the installation.
            var needReboot = _session.GetMode(InstallRunMode.RebootAtEnd);
            _logger.Log("Need reboot: {0}", needReboot);
            _propertiesResolver["NeedReboot"] = needReboot ? "1" : string.Empty;
            return ActionResult.Success;
        }
    }
}
