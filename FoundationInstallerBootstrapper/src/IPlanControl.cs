/*
 * Starts planning for a PlanAction. The runners then await PlanComplete.
 */
namespace Foundation.Installer.Bootstrapper;

public interface IPlanControl
{
	void Plan(PlanAction action);
}
