/*
 * Reports whether the machine has a network connection and an internet connection, and raises a
 * change event for each. Initialize creates the Windows network list manager COM object, falls
 * back to the .NET network interfaces when that fails, and seeds two cached flags. Each read of
 * IsConnected or IsConnectedToInternet queries the system again and swaps the result into its
 * cached flag. Only when the result differs from the previous value does it raise the matching
 * event on the thread pool, so a change is noticed only when a property is read. Internet
 * reachability always comes from the injected checking strategy.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Threading;
using Foundation.Composition;
using NLog;

namespace Foundation.Networking
{
    [Export(typeof(INetworkConnectivityProvider))]
    [Export(typeof(IInitializable))]
    [SuppressMessage("Interoperability", "CA1416:Validate platform compatibility", Justification = "Windows-only")]
    internal sealed class NetworkConnectivityProvider : INetworkConnectivityProvider, IInitializable, IDisposable
    {
        #region Logging

        [SuppressMessage("ReSharper", "InconsistentNaming")]
#pragma warning disable S4487 // Unread "private" fields should be removed
#pragma warning disable IDE1006 // Naming Styles
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
#pragma warning restore IDE1006 // Naming Styles
#pragma warning restore S4487 // Unread "private" fields should be removed

        #endregion

        #region Properties

        private readonly Internet.IInternetConnectionCheckingStrategy mInternetConnectionCheckingStrategy;
        /// <summary>
        /// Last value seen by IsConnected; each new query is compared against it to decide whether
        /// IsConnectedChanged fires.
        /// </summary>
        private Bool mIsConnected;
        /// <summary>
        /// Plays the same role as mIsConnected, but for IsConnectedToInternet and
        /// IsConnectedToInternetChanged.
        /// </summary>
        private Bool mIsConnectedToInternet;
        /// <summary>
        /// Stays null when the COM object cannot be created, and QueryIsConnected treats null as
        /// the cue to ask the network interfaces instead.
        /// </summary>
        private NETWORKLIST.NetworkListManagerClass mNetworkListManager;

        #endregion

        #region Events

        public event ValueEventHandler<bool> IsConnectedChanged;

        public event ValueEventHandler<bool> IsConnectedToInternetChanged;

        #endregion

        #region Constructors

        public NetworkConnectivityProvider([NotNull] Internet.IInternetConnectionCheckingStrategy internetConnectionCheckingStrategy)
        {
            mInternetConnectionCheckingStrategy = Check.NotNull(internetConnectionCheckingStrategy, nameof(internetConnectionCheckingStrategy));
        }

        #endregion

        /// <summary>
        /// This is not a plain getter: every read queries the system and may raise
        /// IsConnectedChanged.
        /// </summary>
        public bool IsConnected => UpdateIsConnected();

        public bool IsConnectedToInternet => UpdateIsConnectedToInternet();

        public void Dispose()
        {
            // Initialize may have caught the creation failure and left the field null, so there
            // may be nothing to release.
            if (mNetworkListManager != null)
            {
                _ = Marshal.ReleaseComObject(mNetworkListManager);
            }
        }

        public void Initialize()
        {
            // The manager is created here, not in the constructor, so Initialize must run before
            // IsConnected or Dispose is used.
            // Where COM is not to be had (Mono), the network interfaces answer instead.
            try
            {
                mNetworkListManager = new NETWORKLIST.NetworkListManagerClass();
            }
            catch (Exception exception) when (exception is DllNotFoundException or COMException)
            {
                Logger.Warn(exception, "The network list manager is not available; the network interfaces are asked instead.");
            }

            // Seeding the caches here means the first property read raises an event only if the
            // state changed after Initialize.
            mIsConnected = (Bool)QueryIsConnected();
            mIsConnectedToInternet = (Bool)mInternetConnectionCheckingStrategy.IsConnectedToInternet;
        }

        public Task<bool> WaitForInternetConnection(CancellationToken token)
        {
            // The strategy is read directly, so waiting neither updates mIsConnectedToInternet nor
            // raises IsConnectedToInternetChanged.
            return TaskServices.WaitUntil(() => mInternetConnectionCheckingStrategy.IsConnectedToInternet, token);
        }

        public Task<bool> WaitForInternetConnection(TimeSpan timeout, CancellationToken token)
        {
            return TaskServices.WaitUntil(() => mInternetConnectionCheckingStrategy.IsConnectedToInternet, timeout, token);
        }

        private bool UpdateIsConnected()
        {
            bool isConnected = QueryIsConnected();

            // Exchange stores the new value and returns the previous one in one step, so two
            // concurrent readers cannot both report the same transition. For example, with false
            // cached and a query returning true, it stores true and returns false, so the event
            // fires once; the next read returning true finds true cached and raises nothing.
            if (Interlocked.Exchange(ref mIsConnected, (Bool)isConnected) != (Bool)isConnected)
            {
                Logger.Trace(CultureInfo.InvariantCulture, "||= {0}", new object?[] { "IsConnected", "", !isConnected, isConnected });

                // Task.Run keeps subscriber work off the caller's thread so the getter returns at
                // once; the task is discarded, so its outcome is not observed here.
                _ = Task.Run(async () => await IsConnectedChanged.SafeEmitAsyncParallel(this, isConnected).ConfigureAwait(false));
            }

            Logger.Trace(CultureInfo.InvariantCulture, "- IsConnected: {0}", isConnected);
            return isConnected;
        }

        private bool UpdateIsConnectedToInternet()
        {
            bool isConnectedToInternet = mInternetConnectionCheckingStrategy.IsConnectedToInternet;

            if (Interlocked.Exchange(ref mIsConnectedToInternet, (Bool)isConnectedToInternet) != (Bool)isConnectedToInternet)
            {
                Logger.Trace(CultureInfo.InvariantCulture, "||= {0}", new object?[] { "IsConnectedToInternet", "", !isConnectedToInternet, isConnectedToInternet });

                _ = Task.Run(async () => await IsConnectedToInternetChanged.SafeEmitAsyncParallel(this, isConnectedToInternet).ConfigureAwait(false));
            }

            Logger.Trace(CultureInfo.InvariantCulture, "- IsConnectedToInternet: {0}", isConnectedToInternet);
            return isConnectedToInternet;
        }

        private bool QueryIsConnected()
        {
            try
            {
                // A null manager, from Mono or a failed COM creation, falls through ?? to
                // NetworkInterface.GetIsNetworkAvailable.
                return mNetworkListManager?.IsConnected ?? System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
            }
            catch (Exception exception) when (exception is COMException or UnauthorizedAccessException)
            {
                Logger.Error(exception);
            }
            // Only COM and access errors are caught and reported as disconnected; any other
            // exception reaches the property reader.
            return false;
        }
    }
}
