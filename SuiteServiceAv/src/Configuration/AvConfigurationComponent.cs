/*
 * Registers the service's AppConfig during composition. The version normally comes from the
 * default in AvConfigurationNew, but a debugging quirk can supply a custom version string in its
 * place; the session name is the AV service session constant.
 */
using Calvotor.Aura;
using Calvotor.Common.Config;
using Suite.Common.Av;
using Suite.Common.Av.Communication;
using Suite.Common.Av.Communication.Queries;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Suite.Service.Av.Settings;
using Calvotor.Common;
using Foundation.Bcl;
using Foundation.Common;
using Foundation.Tracking;

namespace Suite.Service.Av.Configuration;

internal sealed class AvConfigurationComponent : ICompositionComponent
{
    /// <inheritdoc />
    public void Register(ICompositionRegistrar registrar)
    {
        Check.NotNull(registrar, nameof(registrar));

        // A null quirk value means no override is set, so the ?? falls back to
        // DEFAULT_APP_VERSION.
        var version = Debugging.Quirks.Get<string>(QuirkTweaks.Debugging.CustomVersion)
                                      .Value ?? global::Calvotor.Common.Config.AvConfigurationNew.DEFAULT_APP_VERSION;

        // The AppConfig is registered as a single ready-made instance, built once when Register
        // runs.
        registrar.RegisterInstance(new AppConfig(version, global::Calvotor.Common.Config.AvConfigurationNew.AV_SERVICE_SESSION_NAME));
    }
}
