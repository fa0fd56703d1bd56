/*
 * Internal write access to the PlanAction of the plan.
 */
namespace Foundation.Installer.Bootstrapper;

internal interface IPlanInfoSetter
{
	void SetPlanAction(PlanAction action);
}
