using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Foundation.Annotations;

namespace Foundation.Common.IO
{
    /// <summary>
    /// Maps device paths to drive paths through the drives' device names (QueryDosDevice); paths
    /// that already start with a drive are returned as they are.
    /// </summary>
    public sealed class LogicalPathResolver : ILogicalPathResolver
    {
        public string GetLogicalPath(string devicePath)
        {
            Check.NotEmpty(devicePath, nameof(devicePath));

            // A path not under \Device\ is taken to be a drive path already and is returned
            // unchanged.
            if (!devicePath.StartsWith(@"\Device\", StringComparison.OrdinalIgnoreCase))
            {
                return devicePath;
            }

            foreach (var drive in Environment.GetLogicalDrives())
            {
                // QueryDosDevice takes the drive without its trailing backslash: C:\ becomes C:.
                var driveName = drive.TrimEnd('\\');
                var target = new StringBuilder(1024);
                // A drive whose device cannot be queried is skipped, and the others are still
                // tried.
                if (QueryDosDevice(driveName, target, target.Capacity) == 0)
                {
                    continue;
                }

                var device = target.ToString();
                // The added backslash keeps \Device\HarddiskVolume1 from matching a path on
                // \Device\HarddiskVolume10.
                if (devicePath.StartsWith(device + @"\", StringComparison.OrdinalIgnoreCase))
                {
                    return driveName + devicePath.Substring(device.Length);
                }
            }

            throw new DirectoryNotFoundException($"No drive maps to '{devicePath}'.");
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int QueryDosDevice(string deviceName, StringBuilder targetPath, int max);
    }
}
