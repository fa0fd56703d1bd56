using System.Linq;
using System.Runtime.InteropServices;

namespace Calvotor.Aura.Communicator.Communication
{
    /// <summary>
    /// One path of a self-protection list, as the native fixed 260-character buffer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct ConfigEntries
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string Path;

        public ConfigEntries(string path)
        {
            Path = path;
        }

        public static ConfigEntries[] ConvertToConfigEntries(string[] paths) =>
            paths.Select(path => new ConfigEntries(path)).ToArray();

        public override string ToString() => Path;
    }
}
