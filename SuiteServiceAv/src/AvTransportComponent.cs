using Foundation.Composition;
using Foundation.Rpc;
using Foundation.Sdk.Composition;
using Suite.Service.Av.Internal;

namespace Suite.Service.Av;

/// <summary>
/// Provides a component for registering the transportation capacity of the AV plugin.
/// </summary>
[ExtensionModule("Transport")]
public sealed class AvTransportComponent : ICompositionComponent
{
    #region ICompositionComponent members

    /// <inheritdoc/>
    public void Register(ICompositionRegistrar registrar)
    {
        // Registered as a known type so quarantined items can be serialized in remote calls; this
        // component registers nothing in the container.
        KnownTypesHelper.RegisterType(typeof(QuarantinedItem));
    }

    #endregion
}
