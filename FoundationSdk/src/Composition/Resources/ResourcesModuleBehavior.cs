using System.Collections.Generic;
using System.Threading.Tasks;

using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk.Composition.Modularity;

namespace Foundation.Sdk.Composition.Resources
{
    /// <summary>
    /// Represents the module behavior for resources.
    /// </summary>
    public sealed class ResourcesModuleBehavior : ModuleBehavior, IModuleServiceLocator
    {
        /// <summary>
        /// This is the "module" level of the resources registered for this module.
        /// </summary>
        private IModuleResource moduleResource;

        /// <summary>
        /// This is the "locator" portion of the resources registered for this module.
        /// </summary>
        private IModuleResource locatorResource;

        /// <summary>
        /// This is a singleton containing the resource raise event trigger mechanism.
        /// </summary>
        private INotifyApplicationResourcesChanged resourcesChangedNotifier;

        /// <summary>
        /// Called when this module is to be loaded.  All loading routines before
        /// this method are considered "pre" loading.
        /// </summary>
        protected override Task OnLoadInternalAsync(IApplicationModuleInfo moduleInfo, ICompositionNode moduleCompositionNode, ICompositionNode isolatedCompositionNode)
        {
            //
            // Resources are organized in a hierarchy (tree).  At the top is the application resources followed by the composition
            // path of the module.  There is a component called IModuleResourceFactory that serves as a factory for module resource
            // objects.  First we need to get access to this factory.  Also, we would like to know where the top of the tree is...
            //
            IModuleResourceFactory moduleResourceFactory = moduleCompositionNode.GetInstance<IModuleResourceFactory>();
            // A parent module's resource takes precedence; the application resources are the root
            // only when the parent exposes none.
            IModuleResource moduleResourceRoot = moduleInfo.Parent.GetService<IModuleResource>() ?? moduleCompositionNode.GetInstance<IApplication>().Resources;
            resourcesChangedNotifier = moduleCompositionNode.GetInstance<INotifyApplicationResourcesChanged>();

            //
            // If the root of the tree doesn't have a resource meant for this level, we need to create one.  Now we are
            // going to walk through the composition path registering the resources...
            //
            if (moduleResourceRoot != null && !moduleResourceRoot.TryGetResource(moduleCompositionNode.Path, out this.moduleResource))
            {
                //
                // Create the resource node...
                //
                this.moduleResource = moduleResourceFactory.CreateEmpty();
                // Child resources are keyed by the composition path, so a module already loaded
                // under the same path reuses the existing node instead of creating one.
                moduleResourceRoot.Add(moduleCompositionNode.Path, this.moduleResource);

                //
                // If the isolated composition node has resources registered, add each of them to the resources for
                // this module...
                //
                if (isolatedCompositionNode.IsRegistered<IEnumerable<IModuleResource>>())
                {
                    // The suffix keeps keys unique when several resources share a type name, e.g.
                    // "Foo_0", "Foo_1".
                    int resourceInterlockedIncrement = 0;

                    // Isolated resources are added only when this module created the node; a
                    // reused node keeps whatever it already holds.
                    foreach (IModuleResource resource in isolatedCompositionNode.GetAllInstances<IModuleResource>())
                        this.moduleResource.Add($"{resource.GetType().Name}_{resourceInterlockedIncrement++}", resource);
                }
            }

            //
            // Now we add this module as a service locator...
            //
            if (this.moduleResource != null && !this.moduleResource.TryGetResource(ResourcesExtensions.Locator, out this.locatorResource))
            {
                // The notifier fires only when Add reports the locator was actually inserted, so
                // no change event is raised for a failed add.
                this.locatorResource = moduleResourceFactory.CreateEmpty();
                if (this.moduleResource.Add(ResourcesExtensions.Locator, this.locatorResource))
                    this.resourcesChangedNotifier.RaiseResourcesChanged();
            }

            //
            // Finally, let the base class continue default routines.
            //
            return base.OnLoadInternalAsync(moduleInfo, moduleCompositionNode, isolatedCompositionNode);
        }

        /// <summary>
        /// Called when the module is unloaded or the unloading process has began.
        /// </summary>
        /// <returns>Returns the task that notifies callers of completion.</returns>
        protected override Task OnUnloadInternalAsync()
        {
            //
            // Remove the resource in the application resources "level"...
            //
            if (this.moduleResource?.Remove(ResourcesExtensions.Locator) == true)
                this.resourcesChangedNotifier?.RaiseResourcesChanged();

            //
            // Simply remove our cache since the module has been unloaded...
            //
            this.moduleResource = null;
            // After unload TryGetService returns false until the module is loaded again.
            this.locatorResource = null;

            //
            // Finally, let the base class continue default routines.
            //
            return base.OnUnloadInternalAsync();
        }

        #region IModuleServiceLocator methods

        /// <summary>
        /// Tries to get the service from the locator resource of this module...
        /// </summary>
        public bool TryGetService<TService>(out TService service) where TService : class
        {
            // Returns the locator resource itself cast to the service type, not a service looked
            // up inside it.
            service = this.locatorResource as TService;
            return service != null;
        }

        #endregion
    }
}
