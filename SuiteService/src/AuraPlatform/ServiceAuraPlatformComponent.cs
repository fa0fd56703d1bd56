/*
 * Composes the service's Aura support from two parts. The first is the shared
 * AuraPlatformComponent. The second is an inline component that registers the Suite-specific
 * pieces that component's APIs depend on: handler factories, URL sources for auth, billing and
 * device management, and the auth API key provider.
 */
using System.Collections.Generic;

using Foundation.AuraPlatform;
using Foundation.AuraPlatform.Auth;
using Foundation.AuraPlatform.Billing;
using Foundation.AuraPlatform.DeviceManagement;
using Foundation.Composition;

using Suite.Common.Web;
using Suite.Service.AuraPlatform.Auth;
using Suite.Service.AuraPlatform.Billing;
using Suite.Service.AuraPlatform.DeviceManagement;

namespace Suite.Service.AuraPlatform;

/// <summary>
/// <para>Provides support for Aura API communications in the Suite service.</para>
/// </summary>
internal sealed class ServiceAuraPlatformComponent : AggregatedComponent
{
    protected override IEnumerable<ICompositionComponent>
        EnumerateComponents()
    {
        yield return new AuraPlatformComponent();
        // Every mapping here is a singleton, so all consumers of an interface share one instance
        // for the container's lifetime.
        yield return CompositionComponent.Create(registrar =>
        {
            registrar.RegisterSingleton<
                IAuraPlatformHttpMessageHandlerFactory,
                AuraPlatformHttpMessageHandlerFactory>();

            registrar.RegisterSingleton<
                IAuthApiUrlsSource,
                SuiteAuthApiUrlsSource>();
            registrar.RegisterSingleton<
                IAuthApiKeyProvider,
                SuiteAuthApiKeyProvider>();

            registrar.RegisterSingleton<
                IBillingApiUrlsSource,
                SuiteBillingApiUrlsSource>();

            registrar.RegisterSingleton<
                IDeviceManagementApiHttpMessageHandlerFactory,
                DeviceManagementApiHttpMessageHandlerFactory>();
            registrar.RegisterSingleton<
                IDeviceManagementApiUrlsSource,
                DeviceManagementApiUrlsSource>();
        });
    }
}
