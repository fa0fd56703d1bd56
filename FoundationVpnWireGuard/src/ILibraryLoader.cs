using System;
using Foundation.Vpn.WireGuard.Tunnel;

namespace Foundation.Vpn.WireGuard
{
    /// <summary>
    /// Loads the WireGuard tunnel library; each Load is matched by a Dispose.
    /// </summary>
    internal interface ILibraryLoader : IDisposable
    {
        bool IsLoaded { get; }

        void Load();
    }

    internal sealed class WireGuardLibraryLoader : ILibraryLoader
    {
        private readonly object sync = new object();
        /// <summary>
        /// Counts successful loads, so unloads never outnumber loads.
        /// </summary>
        private int loads;

        public bool IsLoaded => Library.IsLoaded;

        public void Load()
        {
            lock (sync)
            {
                if (Library.Load())
                {
                    // A load that reports false is not counted and so is never matched by an
                    // unload.
                    loads++;
                }
            }
        }

        public void Dispose()
        {
            lock (sync)
            {
                // A Dispose without a counted load leaves the library untouched.
                if (loads > 0)
                {
                    loads--;
                    Library.Unload();
                }
            }
        }
    }
}
