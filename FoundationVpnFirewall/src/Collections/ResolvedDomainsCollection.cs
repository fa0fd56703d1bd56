/*
 * Stores IP addresses per domain in a tree whose levels are domain labels read right to left, so
 * each subdomain sits beneath its parent. Add and TryFindNode walk the labels from the root, and
 * Add creates any missing nodes with empty sets. Lookups and removals for a domain therefore cover
 * all of its subdomains. Enumeration yields each node's addresses before those of its children.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Foundation.Annotations;

namespace Foundation.Vpn.Firewall.Collections
{
    internal sealed class ResolvedDomainsCollection : IEnumerable<IPAddress>
    {
        private readonly Tree<string, HashSet<IPAddress>> _domains = new Tree<string, HashSet<IPAddress>>(System.StringComparer.OrdinalIgnoreCase);

        private static IEnumerable<IPAddress> EnumerateAddresses(ITreeNode<string, HashSet<IPAddress>> e)
        {
            foreach (var node in e.Value)
            {
                yield return node;
            }

            foreach (var address in e.Children.SelectMany(EnumerateAddresses))
            {
                yield return address;
            }
        }

        public void Add(string domain, IPAddress address)
        {
            Check.NotNull(domain, nameof(domain));
            Check.NotNull(address, nameof(address));

            var segments = Enumerable.Reverse(domain.Split('.'));

            IHaveChildNodes<string, HashSet<IPAddress>> node = _domains.Root;
            foreach (var segment in segments)
            {
                // Intermediate nodes created here start with an empty address set; only the node
                // for the final label receives the address.
                node = node.TryGetChild(segment, out var child) ? child : node.AddChild(segment, new HashSet<IPAddress>());
            }

            if (node is ITreeNode<string, HashSet<IPAddress>> leaf)
            {
                leaf.Value.Add(address);
            }
        }

        public void Add(string domain, IEnumerable<IPAddress> addresses)
        {
            Check.NotNull(domain, nameof(domain));
            Check.NotNull(addresses, nameof(addresses));

            var segments = Enumerable.Reverse(domain.Split('.'));

            IHaveChildNodes<string, HashSet<IPAddress>> node = _domains.Root;
            foreach (var segment in segments)
            {
                node = node.TryGetChild(segment, out var child) ? child : node.AddChild(segment, new HashSet<IPAddress>());
            }

            if (node is ITreeNode<string, HashSet<IPAddress>> leaf)
            {
                foreach (var address in addresses)
                {
                    leaf.Value.Add(address);
                }
            }
        }

        public bool Remove(string domain)
        {
            Check.NotNull(domain, nameof(domain));

            // This returns false when any label is missing. Otherwise the node is removed from its
            // parent by key, and its subdomain nodes, which are reachable only through it, go with
            // it.
            return TryFindNode(domain, out var node)
                && node.Parent.Remove(node.Key);
        }

        public void Clear()
        {
            _domains.Clear();
        }

        public IEnumerable<IPAddress> GetAddresses(string domain)
        {
            Check.NotNull(domain, nameof(domain));

            if (!TryFindNode(domain, out var node))
            {
                return Enumerable.Empty<IPAddress>();
            }

            return EnumerateAddresses(node).Distinct();
        }

        public IEnumerator<IPAddress> GetEnumerator()
        {
            // Enumeration starts at the root's children and does not use Distinct, so an address
            // stored under two domains is yielded twice.
            return _domains.Children.SelectMany(EnumerateAddresses).GetEnumerator();
        }

        private bool TryFindNode(string e, out ITreeNode<string, HashSet<IPAddress>> o)
        {
            var segments = Enumerable.Reverse(e.Split('.'));

            IHaveChildNodes<string, HashSet<IPAddress>> node = _domains.Root;
            foreach (var segment in segments)
            {
                if (!node.TryGetChild(segment, out var child))
                {
                    o = null;
                    return false;
                }

                node = child;
            }

            o = (ITreeNode<string, HashSet<IPAddress>>)node;
            return true;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
