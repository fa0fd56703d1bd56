using System;
using System.Collections.Generic;
using System.IO;
using Foundation.Annotations;

namespace Foundation.Common.IO.Caching
{
    /// <summary>
    /// Keeps many paths as a tree of shared folder names, so each path is kept once and each name
    /// once per folder: adding a path that is already there, or lies under a file, fails.
    /// </summary>
    public sealed class PathsCache : IDisposable
    {
        private static readonly char[] Separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };

        private readonly CacheTreeNode _root = new CacheTreeNode(string.Empty, null, false);
        private readonly object _sync = new object();

        private PathsCache()
        {
        }

        public static PathsCache Create() => new PathsCache();

        /// <summary>
        /// Adds the folder and the folders above it; false when it was there already.
        /// </summary>
        public bool TryCreateFolderByPath(string path, out IReadOnlyList<string> segments, out CacheTreeNode node)
        {
            return TryCreate(path, false, out segments, out node);
        }

        /// <summary>
        /// Adds the file and the folders above it; false when it was there already.
        /// </summary>
        public bool TryCreateFileByPath(string path, out IReadOnlyList<string> segments, out CacheTreeNode node)
        {
            return TryCreate(path, true, out segments, out node);
        }

        public void Dispose()
        {
            lock (_sync)
            {
                _root.Clear();
            }
        }

        private bool TryCreate(string path, bool isFile, out IReadOnlyList<string> segments, out CacheTreeNode node)
        {
            Check.NotEmpty(path, nameof(path));

            var names = new List<string>();
            var unc = path.StartsWith(@"\\", StringComparison.Ordinal);
            var rooted = !unc && Array.IndexOf(Separators, path[0]) >= 0;
            foreach (var name in path.Split(Separators, StringSplitOptions.RemoveEmptyEntries))
            {
                names.Add(name);
            }

            if (unc && names.Count > 0)
            {
                // Rejoined with one separator, "\\server" keeps its leading separators in its name.
                names[0] = @"\\" + names[0];
            }
            else if (rooted && names.Count > 0)
            {
                // Likewise a path from the root, such as "/tmp" on Unix, keeps its root in its first name.
                names[0] = path[0] + names[0];
            }

            lock (_sync)
            {
                var current = _root;
                var created = false;
                var stored = new string[names.Count];
                for (var i = 0; i < names.Count; i++)
                {
                    var last = i == names.Count - 1;
                    if (current.TryGetChild(names[i], out var child))
                    {
                        if (child.IsFile && !last)
                        {
                            segments = Array.Empty<string>();
                            node = child;
                            return false;
                        }
                    }
                    else
                    {
                        child = current.AddChild(names[i], last && isFile);
                        created |= last;
                    }

                    stored[i] = child.Name;
                    current = child;
                }

                segments = stored;
                node = current;
                return created;
            }
        }
    }
}
