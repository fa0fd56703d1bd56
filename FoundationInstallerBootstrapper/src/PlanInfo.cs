/*
 * Holds the current plan action. It starts from the command's launch action and is overwritten
 * through SetPlanAction, which PlanControl calls when planning begins.
 */
using Foundation.Installer.Bootstrapper.Metadata;
using Foundation.Annotations;
using LaunchApp = Microsoft.Tools.WindowsInstallerXml.Bootstrapper;


namespace Foundation.Installer.Bootstrapper
{
    internal sealed class PlanInfo : IPlanInfoSetter, IPlanInfo
    {
        public PlanInfo(IBootstrapperCommand bootstrapperCommand)
        {
            Check.NotNull(bootstrapperCommand, nameof(bootstrapperCommand));

            // Only the four listed launch actions map directly. Any other launch action maps to
            // Unknown.
            this.Action = bootstrapperCommand.Action switch
            {
                LaunchApp.LaunchAction.Install => PlanAction.Install,
                LaunchApp.LaunchAction.Uninstall => PlanAction.Uninstall,
                LaunchApp.LaunchAction.Modify => PlanAction.Modify,
                LaunchApp.LaunchAction.Repair => PlanAction.Repair,
                _ => PlanAction.Unknown
            };
        }

        public PlanAction Action { get; private set; }

        public void SetPlanAction(PlanAction action)
        {
            this.Action = action;
        }
    }
}
