/*
 * Read-only access to the PlanAction of the plan.
 */
namespace Foundation.Installer.Bootstrapper;

public interface IPlanInfo
{
	PlanAction Action { get; }
}
