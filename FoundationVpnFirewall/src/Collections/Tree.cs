using System.Collections.Generic;

namespace Foundation.Vpn.Firewall.Collections
{
    /// <summary>
    /// A tree whose nodes are found by key among their parent's children; the keyless root is the
    /// tree itself. Keys are compared with the comparer the tree is created with.
    /// </summary>
    internal sealed class Tree<TKey, TValue> : IHaveChildNodes<TKey, TValue>
    {
        private readonly ChildNodes _children;

        public Tree(IEqualityComparer<TKey> comparer)
        {
            // The tree passes itself as owner, so top-level nodes get the tree as Parent and can
            // be removed through it like any other node.
            _children = new ChildNodes(this, comparer);
        }

        public IHaveChildNodes<TKey, TValue> Root => this;

        public IEnumerable<ITreeNode<TKey, TValue>> Children => _children.Nodes;

        public ITreeNode<TKey, TValue> AddChild(TKey key, TValue value) => _children.Add(key, value);

        public bool Remove(TKey key) => _children.Remove(key);

        public bool TryGetChild(TKey key, out ITreeNode<TKey, TValue> childNode) => _children.TryGet(key, out childNode);

        /// <summary>
        /// Only the root's children are cleared; their subtrees go with them.
        /// </summary>
        public void Clear() => _children.Clear();

        /// <summary>
        /// The children of a node or of the root; adding a key already present replaces that
        /// child and its subtree.
        /// </summary>
        private sealed class ChildNodes
        {
            private readonly IHaveChildNodes<TKey, TValue> _owner;
            private readonly IEqualityComparer<TKey> _comparer;
            private readonly Dictionary<TKey, ITreeNode<TKey, TValue>> _nodes;

            public ChildNodes(IHaveChildNodes<TKey, TValue> owner, IEqualityComparer<TKey> comparer)
            {
                _owner = owner;
                // The comparer is kept so each child node builds its own children with it. Every
                // level then matches keys the same way.
                _comparer = comparer;
                _nodes = new Dictionary<TKey, ITreeNode<TKey, TValue>>(comparer);
            }

            public IEnumerable<ITreeNode<TKey, TValue>> Nodes => _nodes.Values;

            public ITreeNode<TKey, TValue> Add(TKey key, TValue value)
            {
                var node = new Node(_owner, key, value, _comparer);
                // The indexer is used rather than Dictionary.Add, which would throw on a duplicate
                // key. The old child's subtree is discarded.
                _nodes[key] = node;
                return node;
            }

            public bool Remove(TKey key) => _nodes.Remove(key);

            public bool TryGet(TKey key, out ITreeNode<TKey, TValue> node) => _nodes.TryGetValue(key, out node);

            public void Clear() => _nodes.Clear();
        }

        private sealed class Node : ITreeNode<TKey, TValue>
        {
            private readonly ChildNodes _children;

            public Node(IHaveChildNodes<TKey, TValue> parent, TKey key, TValue value, IEqualityComparer<TKey> comparer)
            {
                // Parent is stored so callers can detach a node by calling Parent.Remove(Key).
                Parent = parent;
                Key = key;
                Value = value;
                _children = new ChildNodes(this, comparer);
            }

            public IHaveChildNodes<TKey, TValue> Parent { get; }

            public TKey Key { get; }

            /// <summary>
            /// Value cannot be replaced after creation. Callers change the contents of the stored
            /// object instead.
            /// </summary>
            public TValue Value { get; }

            public IEnumerable<ITreeNode<TKey, TValue>> Children => _children.Nodes;

            public ITreeNode<TKey, TValue> AddChild(TKey key, TValue value) => _children.Add(key, value);

            public bool Remove(TKey key) => _children.Remove(key);

            public bool TryGetChild(TKey key, out ITreeNode<TKey, TValue> childNode) => _children.TryGet(key, out childNode);
        }
    }
}
