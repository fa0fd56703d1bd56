using Foundation.Annotations;
using Foundation.Common.Ipc;
using Foundation.Composition;

namespace Foundation.Sdk.SingleInstance
{
    /// <summary>
    /// Registers the single-instance guard with the named-pipe channel over which a second launch
    /// hands its command line to the first.
    /// </summary>
    public sealed class SingleInstanceComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterSingleton<IIpcServer, NamedPipeServer>();
            registrar.RegisterSingleton<IIpcClient, NamedPipeClient>();
            registrar.RegisterSingleton<ISingleInstanceGuard, SingleInstanceGuard>();
        }
    }
}
