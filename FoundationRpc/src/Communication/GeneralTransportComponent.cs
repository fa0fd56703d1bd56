using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Rpc.Communication.Commands;

namespace Foundation.Rpc.Communication
{
    /// <summary>
    /// Makes the RPC layer's own messages known to the transport, on the service and the client
    /// side alike.
    /// </summary>
    public sealed class GeneralTransportComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            KnownTypesHelper.RegisterType(typeof(InvalidateCallbackCommand));
            KnownTypesHelper.RegisterType(typeof(RegisteredCommandQueryComponentsQuery));
            KnownTypesHelper.RegisterType(typeof(RegisteredCommandQueryComponentsResponse));
            KnownTypesHelper.RegisterType(typeof(RegisteredCommandQueryComponentsChangedCallback));
        }
    }
}
