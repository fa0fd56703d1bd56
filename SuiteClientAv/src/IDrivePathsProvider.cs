/*
 * Fetches the system drives asynchronously as an observable read-only collection of the DriveInfo
 * type the alias below selects.
 */
using System.Threading.Tasks;
using Foundation.Common.Collections;
using Suite.Common.Av;
using Suite.Common.Av.Communication;
using DriveInfo = Suite.Common.Av.Communication.DriveInfo;

namespace Suite.Client.Av
{
    public interface IDrivePathsProvider
    {
        Task<IObservableReadOnlyCollection<DriveInfo>> GetSystemDrivesAsync();
    }
}
