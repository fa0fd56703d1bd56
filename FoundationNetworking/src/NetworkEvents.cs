/*
 * Holds a network list manager COM object created at construction and turns a connectivity change
 * passed to HandleConnectivityChanged into a plain ConnectivityChanged event. On Mono, where the
 * COM library is missing, the manager stays null and construction still succeeds.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Foundation.Composition;
using NLog;

namespace Foundation.Networking
{
    [Export(typeof(INetworkEvents))]
    [Export(typeof(IInitializable))]
    [AllowDirectInstantiation]
    [SuppressMessage("Interoperability", "CA1416:Validate platform compatibility", Justification = "Windows-only")]
    internal sealed class NetworkEvents : INetworkEvents
    {
        #region Logging

        [SuppressMessage("ReSharper", "InconsistentNaming")]
#pragma warning disable S4487 // Unread "private" fields should be removed
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
#pragma warning restore S4487 // Unread "private" fields should be removed

        #endregion

        #region Properties

        private readonly NETWORKLIST.NetworkListManagerClass mNetworkListManager;

        #endregion

        #region Events

        public event EventHandler ConnectivityChanged;

        #endregion

        public NetworkEvents()
        {
            // The COM manager is created at construction, unlike NetworkConnectivityProvider,
            // which waits for Initialize. Where COM is not to be had (Mono), no change is reported.
            try
            {
                mNetworkListManager = new NETWORKLIST.NetworkListManagerClass();
            }
            catch (DllNotFoundException exception)
            {
                Logger.Warn(exception, "The network list manager is not available; connectivity changes are not reported.");
            }
        }

        private void HandleConnectivityChanged(Guid connectionId, NETWORKLIST.NLM_CONNECTIVITY newConnectivity)
        {
            Logger.Trace("Connectivity changed");

            // The connection id and new connectivity level are dropped, so subscribers learn only
            // that something changed; the null check skips raising the event when nobody is
            // subscribed.
            ConnectivityChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
