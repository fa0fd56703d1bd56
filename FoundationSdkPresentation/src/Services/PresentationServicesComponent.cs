using Foundation.Annotations;
using Foundation.Composition;

namespace Foundation.Sdk.Presentation.Services
{
    /// <summary>
    /// Represents a component that registers components required to initialize
    /// common presentation services. 
    /// </summary>
    /// <remarks>
    /// Appends <see cref="WpfCollectionBindingSynchronizationService"/> to the
    /// container scoped services.
    /// </remarks>
    public sealed class PresentationServicesComponent : ICompositionComponent
    {
        #region ICompositionComponent Members

        /// <summary>
        /// Adds the binding synchronization service to the scope services, alongside any other
        /// entries already in the collection.
        /// </summary>
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.AppendToSingletonCollection<IContainerScopeService, WpfCollectionBindingSynchronizationService>();
        }

        #endregion
    }
}
