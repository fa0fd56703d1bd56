using System.Collections.Generic;
using System.Threading.Tasks;
using Foundation.Vpn;

namespace Suite.Client.Vpn.Locations
{
    /// <summary>
    /// Provides information about the server locations.
    /// </summary>
    public interface ILocationsProvider
    {
        /// <summary>
        /// Gets a location code for the best available server.
        /// </summary>
        string Location { get; }

        /// <summary>
        /// Asynchronously retrieves all the available locations.
        /// </summary>
        /// <returns>
        /// A task that represents the operation. 
        /// When the task has completed successfully, the results property of task holds all the locations; 
        /// otherwise, null.
        /// </returns>
        Task<IEnumerable<VpnLocation>> GetLocationsAsync();

        /// <summary>
        /// Asynchronously retrieves all the recently used locations.
        /// </summary>
        /// <returns>
        /// A task that represents the operation.
        /// When the task has completed successfully, the results property of task holds all the locations;
        /// otherwise, null.
        /// </returns>
        Task<IEnumerable<VpnLocation>> GetRecentLocationsAsync();
    }
}
