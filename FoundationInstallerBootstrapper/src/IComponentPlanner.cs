/*
 * Reports the ComponentState of a package or a feature, looked up by identity.
 */
using Foundation.Installer.Bootstrapper.Metadata;

namespace Foundation.Installer.Bootstrapper;

public interface IComponentPlanner
{
	ComponentState GetComponentState(PackageIdentity packageIdentity);

	ComponentState GetComponentState(FeatureIdentity featureIdentity);
}
