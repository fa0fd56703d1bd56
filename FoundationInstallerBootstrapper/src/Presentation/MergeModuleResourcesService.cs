/*
 * Container-scope service that, on Initialize, adds every injected module resource to the
 * application's resource dictionary under a generated key.
 */
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk;
using Foundation.Sdk.Composition.Resources;

namespace Foundation.Installer.Bootstrapper.Presentation
{
    internal sealed class MergeModuleResourcesService : IContainerScopeService
    {
        private readonly IApplication _application;
        private readonly IEnumerable<IModuleResource> _resources;

#region ctor

        public MergeModuleResourcesService(
            IApplication application, IEnumerable<IModuleResource> resources)
        {
            Check.NotNull(application, nameof(application));
            Check.NotNull(resources, nameof(resources));

            _application = application;
            _resources = resources;
        }

#endregion // ctor

        public void Initialize()
        {
            // One counter covers all resources rather than one per type, so resources of types A,
            // B, A get keys A_0, B_1, A_2 and no two keys collide within one call.
            var resourceId = 0;
            foreach (var resource in _resources)
            {
                _application.Resources.Add(resource.GetType().Name +
                                           "_" + resourceId++, resource);
            }
        }
    }
}
