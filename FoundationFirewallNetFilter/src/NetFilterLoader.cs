using System;
using Foundation.NetFilterSdk.Interop;
using NLog;

namespace Foundation.Firewall.NetFilter
{
    /// <summary>
    /// Loads the driver once; a driver that fails to load stays unavailable.
    /// </summary>
    internal sealed class NetFilterLoader : INetFilterLoader, INetFilterState, IDisposable
    {
        /// <summary>
        /// The name the filtering driver is installed under.
        /// </summary>
        internal const string DriverName = "netfilter2";

        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly object sync = new object();
        private bool isAvailable;

        public bool IsAvailable
        {
            // Read under the same lock that Load and Dispose write under.
            get { lock (sync) { return isAvailable; } }
        }

        public void Load(NetFilterSdkEventHandler eventHandler, NetFilterSdkIPEventHandler ipEventHandler)
        {
            lock (sync)
            {
                // A second Load returns here, so the handlers from the first successful call stay
                // in place.
                if (isAvailable)
                {
                    return;
                }

                try
                {
                    NfInterop.NFCall(() => NFAPI.nf_init(DriverName, eventHandler));
                    NfInterop.NFCall(() => NFAPI.nf_setIPEventHandler(ipEventHandler));
                    // Set only after both calls succeed, so a failure in setting the IP handler
                    // leaves the driver unavailable.
                    isAvailable = true;
                }
                catch (Exception exception)
                {
                    Logger.Error(exception, "The filtering driver could not be loaded.");
                    // The partial init is freed and the exception is not rethrown. Because
                    // isAvailable stays false, a later Load tries again.
                    NFAPI.nf_free();
                }
            }
        }

        public void Dispose()
        {
            lock (sync)
            {
                // Frees only a loaded driver, so a second Dispose does nothing.
                if (isAvailable)
                {
                    isAvailable = false;
                    NFAPI.nf_free();
                }
            }
        }
    }
}
