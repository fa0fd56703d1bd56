/*
 * Lists the machine's ready fixed and removable drives as name and volume-label pairs in an
 * immutable array.
 */
using System.Collections.Immutable;
using System.Linq;
using Suite.Common.Av;
using Suite.Common.Av.Communication;
using DriveInfo = Suite.Common.Av.Communication.DriveInfo;

namespace Suite.Service.Av.Internal
{
    public class DrivePathsProvider : IDrivePathsProvider
    {
        public ImmutableArray<DriveInfo> GetSystemDrives()
        {
            return
                System.IO.DriveInfo.GetDrives()
                    .Where(x => x.IsReady && (x.DriveType == System.IO.DriveType.Fixed || x.DriveType == System.IO.DriveType.Removable))
                    .Select(x => new DriveInfo(x.Name, x.VolumeLabel))
                    .ToImmutableArray();
        }
    }
}
