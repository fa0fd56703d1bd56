/*
 * Transport extension component that registers the Aura and base auth token types with
 * KnownTypesHelper so both can cross the transport.
 */
using NLog;

using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk.Composition;
using Foundation.Rpc;
using Foundation.AuraPlatform.Auth;

namespace Foundation.AuraPlatform
{
    [ExtensionModule("Transport")]
    public sealed class AuraPlatformTransportComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            // Only the registrar argument is checked; the registration itself goes to
            // KnownTypesHelper.
            KnownTypesHelper.RegisterType(typeof(AuraAuthToken));
            // The signed-out token crosses the same boundary inside every unauthorized state.
            KnownTypesHelper.RegisterType(typeof(Foundation.Auth.AuthToken));
        }
    }
}
