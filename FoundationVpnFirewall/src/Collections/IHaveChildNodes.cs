/*
 * Declares the child operations of a keyed tree: listing the children, adding a child by key and
 * value, and removing or looking up a child by key.
 */
using System.Collections.Generic;

namespace Foundation.Vpn.Firewall.Collections
{
    internal interface IHaveChildNodes<TKey, TValue>
    {
        IEnumerable<ITreeNode<TKey, TValue>> Children { get; }

        ITreeNode<TKey, TValue> AddChild(TKey key, TValue value);

        bool Remove(TKey key);

        bool TryGetChild(TKey key, out ITreeNode<TKey, TValue> childNode);
    }
}
