using Foundation.Common.Collections;

namespace Foundation.Composition.Extensibility
{
    /// <summary>The plugins of type <typeparamref name="T"/> registered so far, in registration order.</summary>
    public interface IPluginCatalog<out T>
    {
        /// <summary>Raises CollectionChanged as plugins are registered and their registrations disposed.</summary>
        IObservableReadOnlyCollection<T> Plugins { get; }
    }
}
