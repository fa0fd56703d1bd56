/*
 * Adds the VPN feature toggle catalog to the registrar's singleton collection of
 * IFeatureToggleCatalog services when the composition system loads this FeatureToggle extension
 * module.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Features.Toggling;

namespace Suite.Service.Vpn
{
	[ExtensionModule( "FeatureToggle" )]
	public sealed class VpnServiceFeatureToggleComponent : ICompositionComponent
	{
		#region IComponent implementation

		public void Register( ICompositionRegistrar registrar )
		{
			Check.NotNull( registrar, nameof( registrar ) );
			registrar.AppendToSingletonCollection< IFeatureToggleCatalog, Configuration.VpnFeatureToggleCatalog >( false, true );
		}

		#endregion
	}
}
