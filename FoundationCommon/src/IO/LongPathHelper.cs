using System;
using System.IO;

namespace Foundation.Common.IO
{
    /// <summary>
    /// The Win32 long path form (<c>\\?\C:\...</c>, <c>\\?\UNC\server\share\...</c>) and back.
    /// </summary>
    public sealed class LongPathHelper : ILongPathHelper
    {
        private const string Prefix = @"\\?\";
        private const string UncPrefix = @"\\?\UNC\";

        public bool PathExists(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            var plain = TrimWin32LongPath(path);
            return File.Exists(plain) || Directory.Exists(plain);
        }

        /// <summary>
        /// The path without the long path prefix; other paths as they are.
        /// </summary>
        public static string TrimWin32LongPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            if (path.StartsWith(UncPrefix, StringComparison.OrdinalIgnoreCase))
            {
                return @"\\" + path.Substring(UncPrefix.Length);
            }

            return path.StartsWith(Prefix, StringComparison.Ordinal) ? path.Substring(Prefix.Length) : path;
        }

        /// <summary>
        /// The long path form of a full path; a path already in it, or a relative one, as it is.
        /// </summary>
        public static string GetWin32LongPath(string path)
        {
            if (string.IsNullOrEmpty(path) || path.StartsWith(Prefix, StringComparison.Ordinal))
            {
                return path;
            }

            if (path.StartsWith(@"\\", StringComparison.Ordinal))
            {
                return UncPrefix + path.Substring(2);
            }

            return path.Length >= 2 && path[1] == ':' ? Prefix + path : path;
        }
    }

    public static class LongPathExtensions
    {
        /// <inheritdoc cref="LongPathHelper.TrimWin32LongPath"/>
        public static string TrimWin32LongPath(this string path) => LongPathHelper.TrimWin32LongPath(path);
    }
}
