using System.Collections.Generic;
using Foundation.Common.Data.Persistence;

namespace Suite.Service.Settings
{
  /// <summary>
  /// Interface for catalog, containing read-only storages for each client.
  /// </summary>
  public interface IClientScopeStorageCatalog
  {
    /// <summary>
    /// Gets all clients, which have registered their storages.
    /// </summary>
    IReadOnlyCollection<ClientIdentity> AllClients { get; }

    /// <summary>
    /// Gets data container for specified client.
    /// </summary>
    /// <param name="clientIdentity">Client identity.</param>
    IDataContainer GetClientScopeDataContainer(ClientIdentity clientIdentity);
  }
}
