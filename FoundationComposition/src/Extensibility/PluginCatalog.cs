using System;
using System.Threading;
using Foundation.Annotations;
using Foundation.Common.Collections;

namespace Foundation.Composition.Extensibility
{
    /// <summary>
    /// The catalog and register of one plugin type, registered in a container by
    /// <see cref="PluginCatalogRegistrarExtensions.RegisterPluginCatalog{T}"/>.
    /// </summary>
    public sealed class PluginCatalog<T> : IPluginCatalog<T>, IPluginRegister<T>
    {
        private readonly object _sync = new object();
        private readonly ObservableList<T> _plugins = new ObservableList<T>();

        public IObservableReadOnlyCollection<T> Plugins => _plugins;

        public IDisposable Register(T plugin)
        {
            Check.NotNull(plugin, nameof(plugin));

            // The lock serializes adds and removes only; reading Plugins takes no lock.
            lock (_sync)
            {
                // The same plugin may be added twice; each registration's disposal calls Remove
                // once.
                _plugins.Add(plugin);
            }

            return new Registration(this, plugin);
        }

        private void Unregister(T plugin)
        {
            lock (_sync)
            {
                _plugins.Remove(plugin);
            }
        }

        private sealed class Registration : IDisposable
        {
            private PluginCatalog<T>? _catalog;
            private readonly T _plugin;

            public Registration(PluginCatalog<T> catalog, T plugin)
            {
                _catalog = catalog;
                _plugin = plugin;
            }

            public void Dispose()
            {
                // Only the first Dispose gets the catalog back from Exchange, so repeated or
                // concurrent disposal unregisters once.
                Interlocked.Exchange(ref _catalog, null)?.Unregister(_plugin);
            }
        }
    }
}
