/*
 * A keyed tree node that exposes its parent, key and value along with the child operations.
 */
namespace Foundation.Vpn.Firewall.Collections
{
    internal interface ITreeNode<TKey, TValue>: IHaveChildNodes<TKey, TValue>
    {
        IHaveChildNodes<TKey, TValue> Parent { get; }

        TKey Key { get; }

        TValue Value { get; }
    }
}
