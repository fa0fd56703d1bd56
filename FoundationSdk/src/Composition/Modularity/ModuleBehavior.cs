/*
 * Gives module behaviors a load/unload lifecycle guarded by a single flag. OnLoadAsync and
 * OnUnloadAsync are the public entry points: they check the state, then call the protected
 * OnLoadInternalAsync and OnUnloadInternalAsync overrides, which by default do nothing. Calls must
 * alternate between load and unload, and calling either one twice in a row throws
 * InvalidOperationException. OnBootstrap and OnDestroy are empty hooks for subclasses.
 */
using System;
using System.Threading.Tasks;
using Foundation.Composition;
using Foundation.Annotations;
using Foundation.Sdk.Composition.Properties;

namespace Foundation.Sdk.Composition.Modularity
{
    public abstract class ModuleBehavior : IModuleBehavior
    {
        /// <summary>
        /// True between a completed OnLoadAsync and a completed OnUnloadAsync.
        /// </summary>
        private bool _loaded;

        public virtual void OnBootstrap(ICompositionRegistrar registrar, IServiceRegistry parentContainer)
        {
        }

        public virtual void OnDestroy()
        {
        }

        public async Task OnLoadAsync(IApplicationModuleInfo moduleInfo, ICompositionNode moduleCompositionNode, ICompositionNode isolatedCompositionNode)
        {
            Check.NotNull(moduleInfo, nameof(moduleInfo));
            Check.NotNull(moduleCompositionNode, nameof(moduleCompositionNode));
            Check.NotNull(isolatedCompositionNode, nameof(isolatedCompositionNode));

            if (_loaded)
            {
                throw new InvalidOperationException(Strings.ModuleBehavior_LoadInternal_AlreadyLoaded);
            }

            // The flag is set only after the override finishes, so if the override throws, the
            // behavior stays unloaded and loading can be tried again.
            await OnLoadInternalAsync(moduleInfo, moduleCompositionNode, isolatedCompositionNode).ConfigureAwait(false);

            _loaded = true;
        }

        public async Task OnUnloadAsync()
        {
            if (!_loaded)
            {
                throw new InvalidOperationException(Strings.ModuleBehavior_UnloadInternal_NotLoaded);
            }

            // In the same way, if the unload override throws, the behavior stays marked as loaded.
            await OnUnloadInternalAsync().ConfigureAwait(false);

            _loaded = false;
        }

        protected virtual Task OnLoadInternalAsync(
            IApplicationModuleInfo moduleInfo,
            ICompositionNode moduleCompositionNode,
            ICompositionNode isolatedCompositionNode)
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnUnloadInternalAsync()
        {
            return Task.CompletedTask;
        }
    }
}
