/*
 * Checks whether a name contains "UltraAV.Service_" followed by three dot-separated numbers, such
 * as UltraAV.Service_1.2.3.
 */
using System.Text.RegularExpressions;

namespace Suite.Installer.Cleanup
{
    internal static class Utils
    {
        public static bool IsVersionedService(this string name)
        {
            return Regex.IsMatch(name, @"UltraAV.Service_\d+\.\d+\.\d+");
        }
    }
}
