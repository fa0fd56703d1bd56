using System;
using System.Collections.Generic;

namespace Foundation.Common.IO.Caching
{
    /// <summary>
    /// A folder or file of a <see cref="PathsCache"/>; folders hold their children by name,
    /// compared without case as Windows paths are.
    /// </summary>
    public sealed class CacheTreeNode
    {
        private Dictionary<string, CacheTreeNode>? _children;

        internal CacheTreeNode(string name, CacheTreeNode? parent, bool isFile)
        {
            Name = name;
            Parent = parent;
            IsFile = isFile;
        }

        public string Name { get; }

        public CacheTreeNode? Parent { get; }

        public bool IsFile { get; }

        internal bool TryGetChild(string name, out CacheTreeNode child)
        {
            child = null!;
            return _children != null && _children.TryGetValue(name, out child!);
        }

        internal CacheTreeNode AddChild(string name, bool isFile)
        {
            _children ??= new Dictionary<string, CacheTreeNode>(StringComparer.OrdinalIgnoreCase);
            var child = new CacheTreeNode(name, this, isFile);
            _children.Add(name, child);
            return child;
        }

        internal void Clear() => _children = null;
    }
}
