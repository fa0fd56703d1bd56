using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Common.Data;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Extensions;
using Foundation.Composition;
using System.ComponentModel.Composition;

namespace Suite.Service.Settings
{
    /// <summary>
    /// Defines catalog of client scope DataContainer.
    /// </summary>
    [Export(typeof(IClientScopeStorageCatalog))]
    internal sealed class ClientScopeStorageCatalog : IClientScopeStorageCatalog, IInitializable, IDisposable
    {
        private readonly IDataContainer _dataContainer;
        private readonly Valuable<string[]> _clientsSerialized;
        private readonly HashSet<ClientIdentity> _clientIdentities;
        private readonly object _locker;

        /// <summary>
        /// Defines catalog of client scope DataContainer.
        /// </summary>
        [ImportingConstructor]
        public ClientScopeStorageCatalog(IDataContainer dataContainer)
        {
            Check.NotNull(dataContainer, nameof(dataContainer));

            // All client settings live in one child container, which this catalog owns and
            // disposes.
            _dataContainer = dataContainer.Open(@"ClientsSettings");
            // Known client ids are persisted as a plain string array, empty on first use.
            _clientsSerialized = _dataContainer.CreateValuable(@"ClientIds", Array.Empty<string>());
            _clientIdentities = new HashSet<ClientIdentity>();
            _locker = new object();
        }

        /// <inheritdoc />
        public IReadOnlyCollection<ClientIdentity> AllClients
        {
            get
            {
                // Returns a copy taken under the lock, so callers never see the set change while
                // reading.
                lock (_locker)
                    return _clientIdentities.ToReadOnlyCollection(_clientIdentities.Count);
            }
        }

        /// <inheritdoc />
        public void Initialize()
        {
            // Loads persisted ids into memory; runs without the lock, so it must finish before
            // other members are used. Mono's registry reads an empty id (the unknown client's)
            // back as null.
            _clientIdentities.UnionWith(_clientsSerialized.Value.Select(s => new ClientIdentity(s ?? string.Empty)));
        }

        /// <inheritdoc />
        public void Dispose()
        {
            _dataContainer.Dispose();
        }

        /// <inheritdoc />
        public IDataContainer GetClientScopeDataContainer(ClientIdentity clientIdentity)
        {
            lock (_locker)
            {
                // Add returns false for a known client, so the id list is rewritten only when a
                // new client first appears.
                if (_clientIdentities.Add(clientIdentity))
                {
                    _clientsSerialized.Value = _clientIdentities
                        .Select(ci => ci.Id)
                        .ToArray(_clientIdentities.Count);
                }
            }

            // Opened outside the lock; each call returns a fresh container for that client's id.
            return _dataContainer.Open(clientIdentity.Id);
        }
    }
}
