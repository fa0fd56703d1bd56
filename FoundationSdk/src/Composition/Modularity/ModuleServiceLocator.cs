/*
 * Resolves services for a module by searching a chain: first itself, then its own locators in
 * order, then the parent module's locator, which repeats the same search further up. The first
 * locator that reports success wins. The search ends with false and a null service once a module
 * has no parent locator.
 */
using System.Collections.Generic;
using Foundation.Composition;
using Foundation.Annotations;
using Foundation.Composition.Extensibility;

namespace Foundation.Sdk.Composition.Modularity
{
    internal sealed class ModuleServiceLocator : IModuleServiceLocator
    {
        private readonly IApplicationModule _parentModule;
        private readonly IEnumerable<IModuleServiceLocator> _moduleServiceLocators;

        public ModuleServiceLocator(
            IApplicationModule parentModule,
            IEnumerable<IModuleServiceLocator> moduleServiceLocators)
        {
            Check.NotNull(parentModule, nameof(parentModule));
            Check.NotNull(moduleServiceLocators, nameof(moduleServiceLocators));

            _parentModule = parentModule;
            _moduleServiceLocators = moduleServiceLocators;
        }

        public bool TryGetService<TService>(out TService service) where TService: class
        {
            // A request for IModuleServiceLocator is answered by this instance alone, before any
            // other locator is asked.
            if (typeof(TService) == typeof(IModuleServiceLocator))
            {
                service = this as TService;

                return true;
            }

            foreach (var moduleServiceLocator in _moduleServiceLocators)
            {
                if (moduleServiceLocator.TryGetService(out service))
                {
                    return true;
                }
            }

            // Falls back to the locator the parent module exposes, which searches its own locators
            // and then its own parent.
            var parentModuleServiceLocator = _parentModule.GetService<IModuleServiceLocator>();

            if (parentModuleServiceLocator == null)
            {
                service = null;

                return false;
            }

            return parentModuleServiceLocator.TryGetService(out service);
        }
    }
}
