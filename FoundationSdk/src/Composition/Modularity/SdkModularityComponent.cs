/*
 * After rejecting a null registrar, registers the load-notification mediator, initialization
 * routines and channel-invalidation routines as singletons, so each is one shared instance.
 */
using Foundation.Annotations;
using Foundation.Composition;

namespace Foundation.Sdk.Composition.Modularity
{
    public sealed class SdkModularityComponent :
        ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterSingleton<INotifyModuleLoad, NotifyModuleLoadMediator, NotifyModuleLoadMediator>();
            registrar.RegisterSingleton<IInitializationRoutines, InitializationRoutines>();
            registrar.RegisterSingleton<IChannelInvalidationRoutines, ChannelInvalidationRoutines>();
        }
    }
}
