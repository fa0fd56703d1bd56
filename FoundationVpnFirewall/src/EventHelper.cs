using System;
using System.Threading;

namespace Foundation.Vpn.Firewall
{
    /// <summary>
    /// Lock-free add and remove for event fields: each retries until no other thread replaced the
    /// delegate in between, so concurrent subscriptions are not lost.
    /// </summary>
    internal static class EventHelper
    {
        public static void Add<T>(ref T field, T value) where T : Delegate
        {
            T original, current = field;
            do
            {
                original = current;
                current = Interlocked.CompareExchange(ref field, (T)Delegate.Combine(original, value), original);
            }
            while (current != original);
        }

        public static void Remove<T>(ref T field, T value) where T : Delegate
        {
            T original, current = field;
            do
            {
                original = current;
                current = Interlocked.CompareExchange(ref field, (T)Delegate.Remove(original, value), original);
            }
            while (current != original);
        }
    }
}
