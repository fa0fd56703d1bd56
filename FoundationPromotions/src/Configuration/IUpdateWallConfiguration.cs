using Foundation.Common;
using Foundation.Promotions.Configuration.ServiceDiscovery.Promotions;
using System.Linq;
using System.Threading.Tasks;

namespace Foundation.Promotions.Configuration
{
    public interface IUpdateWallConfiguration
    {
        /// <summary>
        /// The event carries the full array of update wall entries as its value, not only the
        /// entries that changed.
        /// </summary>
        event ValueEventHandler<UpdateWall[]> UpdateWallChanged;

        /// <summary>
        /// Takes data from the Service Discovery CDMS client and converts it into a
        /// collection of <see cref="UpdateWall"/> to be used by the client.
        /// </summary>
        Task<UpdateWall[]> GetUpdateWallAsync();
    }
}
