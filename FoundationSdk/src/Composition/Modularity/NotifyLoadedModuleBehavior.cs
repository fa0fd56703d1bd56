/*
 * Announces module load and unload through the NotifyModuleLoadMediator resolved from the module's
 * composition node. Loading raises ModuleLoaded at once and keeps a disposable that raises
 * ModuleUnloaded for the same module info when the behavior is unloaded.
 */
using System;
using System.Threading.Tasks;
using Foundation.Composition;
using Foundation.Common;
using Foundation.Annotations;

namespace Foundation.Sdk.Composition.Modularity
{
    public sealed class NotifyLoadedModuleBehavior : ModuleBehavior
    {
        private IDisposable _notifyModuleLoad;

        protected override Task OnLoadInternalAsync(
            IApplicationModuleInfo moduleInfo,
            ICompositionNode moduleCompositionNode,
            ICompositionNode isolatedCompositionNode)
        {
            var notifyLoadedModuleMediator = moduleCompositionNode.GetInstance<NotifyModuleLoadMediator>();

            notifyLoadedModuleMediator.RaiseModuleLoaded(moduleInfo);

            _notifyModuleLoad = Disposable.Create(() => notifyLoadedModuleMediator.RaiseModuleUnloaded(moduleInfo));

            return Task.CompletedTask;
        }

        protected override Task OnUnloadInternalAsync()
        {
            // Disposing raises the unload event; clearing the field drops the reference until the
            // next load stores a new one.
            _notifyModuleLoad?.Dispose();

            _notifyModuleLoad = null;

            return Task.CompletedTask;
        }
    }
}
