using App.Common.Sdk.ServiceDiscovery.Experiments;
using App.Common.Sdk.ServiceDiscovery.Experiments.Features;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.ServiceDiscovery.Configuration;
using Foundation.Sdk.Features.Toggling;

namespace App.Common.Sdk.ServiceDiscovery
{
	/// <summary>
	/// A component for registration of all the Experiments service discovery services.
	/// </summary>
	public sealed class ExperimentsServiceDiscoveryComponent : ICompositionComponent
    {
		#region ICompositionComponent members
		/// <summary>
		/// Registers all Experiments service discovery services.
		/// </summary>
		/// <param name="registrar">The type manager to register service discovery services to. The service cannot be <c>null</c>.</param>
		/// <exception cref="ArgumentNullException"><paramref name="registrar"/> is <c>null</c>.</exception>
		public void Register(ICompositionRegistrar registrar)
		{
			Check.NotNull(registrar, nameof(registrar));

			// Registered as a singleton so that the resolver below and any other consumers share
			// one toggles discoverer.
			registrar.RegisterSingleton<IServiceConfigurationDiscoverer<ExperimentsToggles>, ExperimentTogglesDiscoverer>();
			// Appended to a collection rather than replacing it, so that other condition resolvers
			// stay registered next to this one.
			registrar.AppendToSingletonCollection<IFeatureConditionResolver, ExperimentsFeatureConditionResolver>();
		}
		#endregion
	}
}
