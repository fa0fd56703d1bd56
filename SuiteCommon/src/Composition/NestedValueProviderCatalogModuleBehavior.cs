/*
 * Gives a module its own child of the parent's value provider catalog. At bootstrap it registers
 * the child as IValueProviderCatalog with override allowed, and TryGetService exposes it until
 * unload.
 */
using System.Threading.Tasks;

using Foundation.Common.Data;
using Foundation.Composition;
using Foundation.Sdk.Composition.Modularity;

using Check = Foundation.Annotations.Check;

namespace Suite.Common.Composition
{
    /// <summary>
    /// Represents a <see cref="IModuleBehavior"/> that operates on its own sub
    /// <see cref="IValueProvider"/> catalog.
    /// </summary>
    public sealed class NestedValueProviderCatalogModuleBehavior
        : ModuleBehavior,
          IModuleServiceLocator
    {
        #region fields

        private ValueProviderCatalog m_valueProviderCatalog;

        #endregion fields

        #region methods

        public override void OnBootstrap(ICompositionRegistrar registrar, IServiceRegistry parentContainer)
        {
            Check.NotNull(registrar, nameof(registrar));
            Check.NotNull(parentContainer, nameof(parentContainer));

            var valueProviderCatalog = parentContainer.GetInstance<IValueProviderCatalog>();

            // The child is created from the parent's catalog, which must already be registered in
            // the parent container.
            m_valueProviderCatalog = ValueProviderCatalog.CreateChild(valueProviderCatalog);
            registrar.RegisterInstance<IValueProviderCatalog>(m_valueProviderCatalog, canOverrideRegistration: true);
        }

        protected override Task OnUnloadInternalAsync()
        {
            // Only the reference is dropped; nothing is disposed. Afterwards TryGetService returns
            // false.
            m_valueProviderCatalog = null;
            return base.OnUnloadInternalAsync();
        }

        #endregion methods

        #region IModuleServiceLocator impl

        public bool TryGetService<TService>(out TService service)
            where TService : class
        {
            // Matches when TService is ValueProviderCatalog or any type it derives from or
            // implements.
            if (m_valueProviderCatalog is TService casted)
            {
                service = casted;
                return true;
            }

            service = null;
            return false;
        }

        #endregion IModuleServiceLocator impl
    }
}
