// Stand-in for loading the WireGuard tunnel library: the stand-in is managed code, so loading
// only counts who holds it.
using System.Threading;

namespace Foundation.Vpn.WireGuard.Tunnel
{
    public static class Library
    {
        private static int references;

        public static bool IsLoaded => Volatile.Read(ref references) > 0;

        public static bool Load()
        {
            Interlocked.Increment(ref references);
            return true;
        }

        public static void Unload()
        {
            if (Interlocked.Decrement(ref references) < 0)
            {
                Interlocked.Exchange(ref references, 0);
            }
        }
    }
}
