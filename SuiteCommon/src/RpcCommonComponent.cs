using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Rpc;
using Suite.Common.Communication;

namespace Suite.Common
{
    /// <summary>
    /// What the service and the client share for RPC: where the channel is hosted and how it is
    /// bound, and this assembly's commands, queries, responses, callbacks and faults as known
    /// transport types.
    /// </summary>
    public sealed class RpcCommonComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterSingleton<IRpcConfiguration, RpcConfiguration>();

            KnownTypesHelper.RegisterAssembly(typeof(RpcCommonComponent).Assembly);
        }
    }
}
