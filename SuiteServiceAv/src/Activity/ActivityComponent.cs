/*
 * Registers the activity services with the composition container: a manager as a singleton for two
 * interfaces, settings, storage wrapped by a decorator, and a container-scoped service.
 */
using Suite.Common.Av;
using Foundation.Composition;

namespace Suite.Service.Av.Activity;

internal class ActivityComponent : ICompositionComponent
{
    public void Register(ICompositionRegistrar registrar)
    {
        registrar.RegisterSingleton<IActivityControls, IActivityProvider, ActivityManager>();
        registrar.RegisterSingleton<IActivitySettings, ActivitySettings>();
        registrar.RegisterSingleton<IActivityStorage, ActivityStorage>();
        registrar.RegisterSingletonDecorator<IActivityStorage, ActivityStorageSaveOptimizer>();
        registrar.AppendContainerScopeService<ActivityService>();
    }
}
