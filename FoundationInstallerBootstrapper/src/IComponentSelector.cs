/*
 * Sets the planned ComponentState of a package or a feature, looked up by identity.
 */
using Foundation.Installer.Bootstrapper.Metadata;

namespace Foundation.Installer.Bootstrapper;

public interface IComponentSelector
{
	void PlanComponent(PackageIdentity packageIdentity, ComponentState state);

	void PlanComponent(FeatureIdentity featureIdentity, ComponentState state);
}
