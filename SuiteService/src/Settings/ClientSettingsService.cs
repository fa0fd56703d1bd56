/*
 * Hands out per-client settings. GetSettings asks the storage catalog for the client's data
 * container, which in the catalog shown here also adds the client to its persisted list the first
 * time it is seen, and wraps that container in a ClientSettings. Each ClientSettings disposes that
 * container in its own Dispose, so the caller should dispose the returned object when done.
 */
using System;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Common.Data.Persistence;
using Foundation.Composition;
using System.ComponentModel.Composition;

namespace Suite.Service.Settings
{
    /// <summary>
    /// Provides access to client settings.
    /// </summary>
    [Export(typeof(IClientSettingsService))]
    internal sealed class ClientSettingsService : IClientSettingsService
    {
        private readonly IClientScopeStorageCatalog _storageCatalog;

        /// <summary>
        /// Provides access to client settings.
        /// </summary>
        [ImportingConstructor]
        public ClientSettingsService(IClientScopeStorageCatalog storageCatalog)
        {
            _storageCatalog = storageCatalog;
        }

        /// <inheritdoc />
        public IClientSettings GetSettings(ClientIdentity clientIdentity)
        {
            // Nothing is cached: every call builds a new ClientSettings around the container the
            // catalog returns.
            var dataContainer = _storageCatalog.GetClientScopeDataContainer(clientIdentity);
            return new ClientSettings(dataContainer);
        }

        private sealed class ClientSettings : IClientSettings, IDisposable
        {
            private readonly Foundation.Common.Data.Persistence.IDataContainer _dataContainer;
            /// <summary>
            /// Stored as the library's Bool type, so the property converts to and from bool with
            /// explicit casts.
            /// </summary>
            private readonly Valuable<Bool> _runOnWindowsLaunch;

            /// <summary>
            /// Provides access to settings of one client.
            /// </summary>
            public ClientSettings(Foundation.Common.Data.Persistence.IDataContainer dataContainer)
            {
                _dataContainer = dataContainer;

                // With Bool.True as the default, a client with nothing stored reads as true.
                _runOnWindowsLaunch = dataContainer.CreateValuable("RunOnWindowsLaunch", Bool.True);
            }

            /// <inheritdoc />
            public bool RunOnWindowsLaunch
            {
                get => (bool)_runOnWindowsLaunch.Value;
                set => _runOnWindowsLaunch.Value = (Bool)value;
            }

            /// <inheritdoc />
            public void Dispose()
            {
                // Releases the container this object was built with.
                _dataContainer.Dispose();
            }
        }
    }
}
