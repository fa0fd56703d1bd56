using System.Collections.Immutable;
using DriveInfo = Suite.Common.Av.Communication.DriveInfo;

namespace Suite.Service.Av;

/// <summary>
/// The machine's drives that can be scanned.
/// </summary>
public interface IDrivePathsProvider
{
    ImmutableArray<DriveInfo> GetSystemDrives();
}
