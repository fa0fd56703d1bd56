/*
 * Opens registry-backed data containers from key strings. TryOpen asks an IRegistryKeyFactory for
 * the key and wraps it together with the shared watch pool. The extension methods turn a failed
 * open either into an exception or into an empty container. While the factory is not disposed, it
 * forwards errors raised by the watch pool to ExceptionPolicy.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;

using Foundation.Annotations;
using Foundation.Common.Diagnostics;

namespace Foundation.Common.Data.Persistence.Registry
{
    #nullable enable
    public sealed class RegistryDataContainerFactory : IRegistryDataContainerFactory, IDisposable
    {
        private readonly IRegistryKeyFactory _registryKeyFactory;
        private readonly IRegistryWatchPool _registryWatchPool;

        public RegistryDataContainerFactory(IRegistryKeyFactory registryKeyFactory, IRegistryWatchPool registryWatchPool)
        {
            Check.NotNull(registryKeyFactory, nameof(registryKeyFactory));
            Check.NotNull(registryWatchPool, nameof(registryWatchPool));

            _registryKeyFactory = registryKeyFactory;
            _registryWatchPool = registryWatchPool;

            // Subscribed here and removed in Dispose. The pool itself is not disposed by this
            // factory.
            _registryWatchPool.OnError += OnErrorHandler;
        }

        public void Dispose()
        {
            _registryWatchPool.OnError -= OnErrorHandler;
        }

        public bool TryOpen(string key, bool readOnly, [NotNullWhen(true)] out IRegistryDataContainer? dataContainer)
        {
            // A null key from the key factory is the only case in which TryOpen reports failure.
            var registryKey = _registryKeyFactory.OpenKey(key, readOnly);
            if (registryKey != null)
            {
                // The new container takes ownership of registryKey and disposes it in its own
                // Dispose.
                dataContainer = new RegistryDataContainer(_registryWatchPool, registryKey, readOnly);
                return true;
            }

            dataContainer = null;
            return false;
        }

        private void OnErrorHandler(object sender, ErrorEventArgs e)
        {
            ExceptionPolicy.ReportException(e.GetException());
        }
    }

    public static class RegistryDataContainerFactoryExtensions
    {
        public static IRegistryDataContainer Open(this IRegistryDataContainerFactory factory, string key)
        {
            Check.NotNull(factory, nameof(factory));

            return Open(factory, key, readOnly: false);
        }

        public static IRegistryDataContainer Open(this IRegistryDataContainerFactory factory, string key, bool readOnly)
        {
            Check.NotNull(factory, nameof(factory));

            if (!factory.TryOpen(key, readOnly, out var dataContainer))
                throw new ArgumentException("Registry key does not exist.", nameof(key));

            return dataContainer;
        }

        public static IRegistryDataContainer SafeOpen(this IRegistryDataContainerFactory factory, string key, bool readOnly)
        {
            Check.NotNull(factory, nameof(factory));

            if (!factory.TryOpen(key, readOnly, out var dataContainer))
                return new DummyRegistryDataContainer();

            return dataContainer;
        }

        /// <summary>
        /// Adds the registry-specific members to DummyDataContainer, each doing nothing or
        /// returning an empty sequence.
        /// </summary>
        internal sealed class DummyRegistryDataContainer : DummyDataContainer, IRegistryDataContainer
        {
            public void Delete(string container)
            {
                // Nothing doing.
            }

            public IEnumerable<string> EnumerateContainers() => Enumerable.Empty<string>();

            public IEnumerable<string> EnumerateValues() => Enumerable.Empty<string>();
        }
    }

    #nullable restore
}
