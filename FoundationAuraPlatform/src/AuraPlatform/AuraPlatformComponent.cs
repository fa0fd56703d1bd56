/*
 * Composition component that wires Aura platform services into the registrar. It first adds the
 * auth component, then registers the backend, auth, token details, billing, device management and
 * session services as singletons. Finally, it adds the entitlement condition resolver to the
 * shared feature-condition collection.
 */
using NLog;

using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk.Composition;

using static Foundation.Composition.CompositionRegistrarExtensions;
using Foundation.AuraPlatform.Auth;
using Foundation.AuraPlatform.Auth.Elite;
using Foundation.AuraPlatform.DeviceManagement;
using Foundation.AuraPlatform.Features.Entitlements;
using Foundation.Auth;
using Foundation.AuraPlatform.Billing;

namespace Foundation.AuraPlatform
{
    public sealed class AuraPlatformComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.AddComponent<AuthComponent>();

            registrar.RegisterSingleton<IEliteBackend, EliteBackend>();

			// Registered under its concrete type only, apart from the IAuthApi mapping below.
			registrar.RegisterSingleton<SimpleFlowAuthApi>();
			registrar.RegisterSingleton<IAuthApi, EliteBackendAuthAdapter>();
            
			registrar.RegisterSingleton<IAuthTokenDetailsProvider, AuthTokenDetailsProvider>();
			registrar.RegisterSingleton<IBillingApi, BillingApi>();
			registrar.RegisterSingleton<IDeviceManagementApi, DeviceManagementApi>();

            registrar.RegisterSingleton<IPhase1Session, Phase1Session>();

            // Appended instead of registered, so resolvers already in the collection stay in place
            // beside this one.
            registrar.AppendToSingletonCollection<Sdk.Features.Toggling.IFeatureConditionResolver, EntitlementFeatureConditionResolver>();
        }
    }
}
