/*
 * Asks the service for the system drives with one RPC query and returns them in a new observable
 * list. Each call returns its own snapshot, and nothing updates that list afterwards.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Collections;
using Foundation.Rpc.Client;
using Suite.Common.Av.Communication;
using Suite.Common.Av.Communication.Queries;

namespace Suite.Client.Av.Internal
{
    public class DrivePathsProvider : IDrivePathsProvider
    {
        private readonly IServiceManagement m_ServiceManagement;

        public DrivePathsProvider(IServiceManagement serviceManagement)
        {
            m_ServiceManagement = serviceManagement;
        }

        public async Task<IObservableReadOnlyCollection<DriveInfo>> GetSystemDrivesAsync()
        {
            // ConfigureAwait(false) lets the rest of the method run without the caller's
            // synchronization context.
            var response = await m_ServiceManagement.RequestAsync(new SystemDrivesQuery())
                                                    .ConfigureAwait(false);

            var systemDrives = new ObservableList<DriveInfo>();
            systemDrives.AddRange(response.SystemDrives);

            return systemDrives;
        }
    }
}
