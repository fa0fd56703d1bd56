/*
 * Resolves file hashes against an online antivirus service by batching lookups and giving each
 * caller a task to await. ScanAsync answers from the cache when it can. Otherwise it records one
 * scan item per hash in a priority queue and returns a task from that item. Realtime entries are
 * dispatched at once onto a task pool, while one task runner drains the rest in batches. Each
 * batch is sent after checking that the auth token is current; results are cached and set on every
 * item, and each item is then destroyed. The sync lock guards the queue, the item map and the
 * pending set, and Flush and disposal wait for all outstanding items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Calvotor.Aura.Communicator.Communication.Models;
using Foundation.Annotations;
using Foundation.AuraPlatform.Antivirus;
using Foundation.AuraPlatform.Antivirus.Dto;
using Foundation.Auth;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Common.Threading;
using Foundation.Composition;
using Foundation.Composition.Lifetimes;
using Foundation.Networking;
using Foundation.Sdk.Composition;
using Microsoft.Extensions.Logging;
using Nito.AsyncEx;

namespace Calvotor.Aura.Scanner.OnlineScan
{
    /// <summary>
    /// The mode is read only in Initialize; before that call the mode field holds the default value
    /// of OnlineScannerMode.
    /// </summary>
    internal class OnlineScanner : IOnlineScanner, IInitializable, IDisposable, IAsyncDisposable
    {
        #region Constants

        /// <summary>
        /// Shared empty result used whenever no response was obtained (offline, refresh failure,
        /// cancellation or other failures), so each item then gets a default OnlineScanResult.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, OnlineScanResponse> EmptyResult = new Dictionary<string, OnlineScanResponse>();

        #endregion

        #region Private Fields

        private readonly ILogger logger;

        private readonly IAntivirusApi antivirusApi;

        private readonly IOnlineScannerCache onlineScannerCache;

        private readonly IOnlineScannerSettings settings;

        private readonly IFactory<IOnlineScannerScanItemInfo> onlineScannerScanItemInfoFactory;

        private readonly IValueProvider<IAuthToken> authTokenProvider;

        private readonly IAuthTokenExpirationChecker authTokenExpirationChecker;

        private readonly INetworkConnectivityProvider networkConnectivityProvider;

        /// <summary>
        /// Guards the queue lists, scanItemInfos, pendingHashes, isDisposed and the refresh flag.
        /// C# lock is reentrant, which DequeueBatch relies on when it is called from code already
        /// holding it.
        /// </summary>
        private readonly object sync;

        private readonly TaskRunner taskRunner;

        private readonly TaskPool taskPool;

        /// <summary>
        /// Hashes captured by Flush. While any are present and the queue is not empty,
        /// RunScanTasksAsync keeps sending batches smaller than MinBatchSize. An entry is removed
        /// when its item is destroyed.
        /// </summary>
        private readonly HashSet<string> pendingHashes;

        /// <summary>
        /// Serializes Dispose and DisposeAsync so the flush and teardown run once and never
        /// concurrently.
        /// </summary>
        private readonly AsyncLock commonLock;

        private readonly string ObjectDisposedExceptionObjectName;

        /// <summary>
        /// Reset when a refresh begins and set by AuthTokenProvider_ValueChanged;
        /// RefreshAuthTokenAndWait blocks on it.
        /// </summary>
        private readonly ManualResetEvent authTokenRefreshToken;

        /// <summary>
        /// Holds one entry per hash from the first cache-missing ScanAsync until
        /// DestroyScanItemInfo. A hash that is already being sent stays here, so repeated calls for
        /// it join the same item instead of starting a second lookup.
        /// </summary>
        private readonly Dictionary<string, IOnlineScannerScanItemInfo> scanItemInfos;

        /// <summary>
        /// One FIFO list of hashes per priority value. Each item owns its node (QueueNode), so
        /// moving or removing an item goes through that node. A node whose List is null has already
        /// been dequeued.
        /// </summary>
        private readonly IReadOnlyDictionary<OnlineScanPriority, LinkedList<string>> queue;

        private OnlineScannerMode onlineScannerMode;

        private bool isDisposed;

        /// <summary>
        /// Set while a token refresh is in progress, so that concurrent batches subscribe to the
        /// change notification and reset the event only once.
        /// </summary>
        private bool refreshingAuthToken;

        #endregion

        #region Constructor

        public OnlineScanner(
            ILogger<OnlineScanner> logger,
            IAntivirusApi antivirusApi,
            IOnlineScannerCache onlineScannerCache,
            IOnlineScannerSettings settings,
            IFactory<IOnlineScannerScanItemInfo> onlineScannerScanItemInfoFactory,
            IValueProviderCatalog valueProviderCatalog,
            IAuthTokenExpirationChecker authTokenExpirationChecker,
            INetworkConnectivityProvider networkConnectivityProvider)
        {
            this.sync = new object();
            this.taskPool = new TaskPool();
            this.pendingHashes = new HashSet<string>();
            this.commonLock = new AsyncLock();

            this.authTokenRefreshToken = new ManualResetEvent(initialState: false);
            this.scanItemInfos = new Dictionary<string, IOnlineScannerScanItemInfo>();

            Check.NotNull(logger, nameof(logger));
            Check.NotNull(antivirusApi, nameof(antivirusApi));
            Check.NotNull(onlineScannerCache, nameof(onlineScannerCache));
            Check.NotNull(settings, nameof(settings));
            Check.NotNull(onlineScannerScanItemInfoFactory, nameof(onlineScannerScanItemInfoFactory));
            Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));
            Check.NotNull(authTokenExpirationChecker, nameof(authTokenExpirationChecker));
            Check.NotNull(networkConnectivityProvider, nameof(networkConnectivityProvider));

            this.logger = logger;
            this.antivirusApi = antivirusApi;
            this.onlineScannerCache = onlineScannerCache;
            this.settings = settings;
            this.onlineScannerScanItemInfoFactory = onlineScannerScanItemInfoFactory;
            // The provider is fetched from the catalog under the "AuthToken" key. Its Value is
            // read again on each refresh check and each API call.
            this.authTokenProvider = valueProviderCatalog.Get<IAuthToken>("AuthToken");
            this.authTokenExpirationChecker = authTokenExpirationChecker;
            this.networkConnectivityProvider = networkConnectivityProvider;

            // Creating a list for every defined priority up front means queue[priority] cannot
            // miss for any defined enum value. The dictionary itself is never changed afterwards.
            OnlineScanPriority[] priorities = ((OnlineScanPriority[])Enum.GetValues(typeof(OnlineScanPriority))).ToArray();
            var queue = new Dictionary<OnlineScanPriority, LinkedList<string>>(capacity: priorities.Length);

            foreach (OnlineScanPriority priority in priorities)
            {
                queue.Add(priority, new LinkedList<string>());
            }

            this.queue = queue;

            this.ObjectDisposedExceptionObjectName = GetType().FullName;
            // The runner is given RunScanTasksAsync, the loop that drains batches sequentially;
            // Run is called from ScanAsync and Flush.
            this.taskRunner = new TaskRunner(this.RunScanTasksAsync);
        }

        #endregion

        #region Events

        public event EventHandler StartScanIfRequiredStarting;
        public event EventHandler GeneralScanStarting;
        public event EventHandler RealtimeScanStarting;

        #endregion

        #region IInitializable Implementation

        public void Initialize()
        {
            // Read once, so a later settings change does not affect this instance.
            this.onlineScannerMode = this.settings.OnlineScannerMode;

            this.logger.LogInformation("OnlineScan with BlockingType = {OnlineScannerMode}", this.onlineScannerMode);
        }

        #endregion

        #region IDisposable Implementation

        public void Dispose()
        {
            // Once isDisposed is set under sync, ScanAsync calls that reach the disposed check
            // throw, so Flush waits only on items already registered. Flush runs before the runner
            // is disposed because it needs the runner to drain the queue.
            using (this.commonLock.Lock())
            {
                lock (this.sync)
                {
                    if (this.isDisposed)
                        return;

                    this.isDisposed = true;
                }

                Flush();

                this.taskRunner.Dispose();
                this.taskPool.Dispose();
                this.authTokenRefreshToken.Dispose();
            }
        }

        #endregion

        #region IAsyncDisposable Implementation

        public async ValueTask DisposeAsync()
        {
            // Same sequence as Dispose; Flush still blocks the calling thread on Task.WaitAll
            // here.
            using (await this.commonLock.LockAsync().ConfigureAwait(false))
            {
                lock (this.sync)
                {
                    if (this.isDisposed)
                        return;

                    this.isDisposed = true;
                }

                Flush();

                await this.taskRunner.DisposeAsync().ConfigureAwait(false);
                this.taskPool.Dispose();
                this.authTokenRefreshToken.Dispose();
            }
        }

        #endregion

        #region IAntivirusCloudScanner Implementation

        public Task<OnlineScanResult> ScanAsync(string hash, string peHash, ScanFileType fileType, OnlineScanPriority priority, TimeSpan timeout, CancellationToken token)
        {
            // With scanning off, nothing is queued and the caller gets a default OnlineScanResult.
            // This check and the cache lookup both happen before the disposed check.
            if (this.onlineScannerMode == OnlineScannerMode.Off)
            {
                return Task.FromResult(new OnlineScanResult());
            }

            if (this.onlineScannerCache.TryGetScanResponse(hash, out OnlineScanResponse response))
            {
                this.logger.LogDebug("[Cache]: {OnlineScanResponse}.", response);
                return Task.FromResult(new OnlineScanResult(ToOnlineScanOperationResult(response.MalwareStatus), response.ThreatName));
            }

            Task<OnlineScanResult> task;

            lock (this.sync)
            {
                ThrowExceptionIfCurrentObjectIsDisposed();

                // An item for this hash already exists. A request with a lower or equal priority
                // never lowers the item's priority. A higher one moves the node to the back of the
                // higher list only if the item is still queued. If it was already dequeued into a
                // batch, only the Priority value changes.
                if (this.scanItemInfos.TryGetValue(hash, out IOnlineScannerScanItemInfo info))
                {
                    if (info.Priority < priority)
                    {
                        if (info.QueueNode.List != null)
                        {
                            info.QueueNode.List.Remove(info.QueueNode);
                            this.queue[priority].AddLast(info.QueueNode);
                        }

                        info.Priority = priority;
                    }
                }
                else
                {
                    info = this.onlineScannerScanItemInfoFactory.CreateTransient();
                    info.Initialize(hash, new OnlineScannerScanItemInfoData(peHash, fileType), priority);
                    info.Cancelled += ScanItemInfo_Cancelled;

                    this.queue[priority].AddLast(info.QueueNode);
                    this.scanItemInfos.Add(hash, info);
                }

                // Each call asks the shared item for a task with this call's own timeout and
                // token, so two callers for one hash wait on a single request.
                task = info.CreateTask(timeout, token);
            }

            // Called outside the lock; it dispatches realtime batches itself and triggers the
            // runner for everything else.
            RunTaskIfQueueIsNotEmpty();

            return task;
        }

        #endregion

        #region Private Static Methods

        private static OnlineScanOperationResult ToOnlineScanOperationResult(OnlineScanMalwareStatus status)
        {
            switch (status)
            {
                case OnlineScanMalwareStatus.Safe:
                    return OnlineScanOperationResult.Safe;
                case OnlineScanMalwareStatus.Threat:
                    return OnlineScanOperationResult.Threat;
                case OnlineScanMalwareStatus.Unknown:
                    return OnlineScanOperationResult.Unknown;
                default:
                    // Any status other than these three throws instead of being mapped to Unknown.
                    throw new ArgumentOutOfRangeException(nameof(status), status, message: null);
            }
        }
        #endregion

        #region Private Methods

        private void ScanItemInfo_Cancelled(object sender, EventArgs e)
        {
            // Raised through an item's Cancelled event. If the item still reports IsAlive, it is
            // left in place; otherwise it is removed from the map and the queue and disposed.
            var info = (OnlineScannerScanItemInfo)sender;

            lock (this.sync)
            {
                if (info.IsAlive)
                {
                    return;
                }

                DestroyScanItemInfo(info);
            }
        }

        private void RunTaskIfQueueIsNotEmpty() {
            // Raised on every cache miss, before any dispatch.
            this.StartScanIfRequiredStarting?.Invoke(this, EventArgs.Empty);

            // Each pass dispatches one batch while the realtime list is non-empty. A burst of
            // realtime requests larger than MaxBatchSize therefore becomes several concurrent pool
            // tasks.
            while (this.HandleRealtimePriority()) {
            }

            this.taskRunner.Run();
        }

        private bool HandleRealtimePriority()
        {
            lock (this.sync)
            {
                // The count check and the dequeue happen under one hold of the lock, so two
                // threads cannot dequeue the same entries.
                if (this.queue[OnlineScanPriority.Realtime].Count > 0)
                {
                    RunRealtimeScanTask();

                    return true;
                }
            }

            return false;
        }

        private void RunRealtimeScanTask()
        {
            this.RealtimeScanStarting?.Invoke(this, EventArgs.Empty);

            // DequeueBatch takes from all lists in descending enum order, so this batch is not
            // limited to realtime entries.
            IReadOnlyList<IOnlineScannerScanItemInfo> scanInfos = this.DequeueBatch();

            // The batch runs on the thread pool and is tracked by taskPool, so realtime lookups do
            // not wait behind the runner's sequential batches.
            this.taskPool.AddTask(Task.Run(() => this.RunScanTaskAsync(scanInfos, operation: string.Empty)));
        }

        private async Task RunScanTasksAsync()
        {
            while (true)
            {
                IReadOnlyList<IOnlineScannerScanItemInfo> scanItemInfos;

                lock (this.sync)
                {
                    // The loop stops when High is empty, fewer than MinBatchSize hashes are queued
                    // in total, and either nothing was flushed or the queue is empty. Example:
                    // MinBatchSize 5, High empty and 3 hashes queued in other lists makes the loop
                    // stop. If Flush has added pending hashes, those 3 are sent instead.
                    if (this.queue[OnlineScanPriority.High].Count == 0 && (this.queue.Sum(x => x.Value.Count) < this.settings.MinBatchSize && (this.pendingHashes.Count == 0 || this.queue.Sum(x => x.Value.Count) == 0)))
                    {
                        break;
                    }

                    // Raised while sync is held, so handlers run under the lock.
                    this.GeneralScanStarting?.Invoke(this, EventArgs.Empty);

                    scanItemInfos = DequeueBatch();
                }

                // Batches are awaited one after another, so the runner has at most one request in
                // flight.
                await RunScanTaskAsync(scanItemInfos, operation: string.Empty).ConfigureAwait(false);
            }
        }

        private IReadOnlyList<IOnlineScannerScanItemInfo> DequeueBatch()
        {
            // Settings are validated on every dequeue, so invalid values fail with
            // InvalidOperationException at that point rather than at startup.
            int minBatchSize = this.settings.MinBatchSize;
            int maxBatchSize = this.settings.MaxBatchSize;

            if (minBatchSize <= 0)
                throw new InvalidOperationException($"MinBatchSize is should be greater than zero. minBatchSize: '{minBatchSize}'.");

            if (maxBatchSize <= 0)
                throw new InvalidOperationException($"MaxBatchSize is should be greater than zero. maxBatchSize: '{maxBatchSize}'.");

            if (minBatchSize > maxBatchSize)
                throw new InvalidOperationException($"MinBatchSize is greater than MaxBatchSize. minBatchSize: '{minBatchSize}', maxBatchSize: '{maxBatchSize}'.");

            var scanInfos = new List<IOnlineScannerScanItemInfo>(capacity: 5);

            lock (this.sync)
            {
                // Lists are read from the highest enum value down, each from its front, stopping
                // at MaxBatchSize. Example: with MaxBatchSize 4, three hashes in a higher list and
                // two in a lower one, the batch takes all three higher ones and then the first
                // lower one, leaving one queued.
                foreach (KeyValuePair<OnlineScanPriority, LinkedList<string>> pair in this.queue.OrderByDescending(p => p.Key))
                {
                    while (pair.Value.First is LinkedListNode<string> node && scanInfos.Count < this.settings.MaxBatchSize)
                    {
                        // The node is removed, but the item stays in scanItemInfos until it is
                        // destroyed. That is why a later request for an in-flight hash finds it
                        // with a null QueueNode.List.
                        IOnlineScannerScanItemInfo item = this.scanItemInfos[node.Value];
                        pair.Value.Remove(node);

                        scanInfos.Add(item);
                    }

                    if (scanInfos.Count == this.settings.MaxBatchSize)
                        break;
                }
            }

            return scanInfos;
        }

        private async Task RunScanTaskAsync(IReadOnlyList<IOnlineScannerScanItemInfo> scanInfos, string operation)
        {
            Check.NotEmpty(scanInfos, nameof(scanInfos));

            if (this.logger.IsEnabled(LogLevel.Trace))
            {
                this.logger.LogTrace("OnlineScanner.{Operation}. Starting timeout countdown for: {HashCount} hashes. {NewLine}{Hashes}.",
                    operation,
                    scanInfos.Count,
                    Environment.NewLine,
                    string.Join(Environment.NewLine, scanInfos));
            }

            foreach (IOnlineScannerScanItemInfo info in scanInfos)
            {
                try
                {
                    // An item's timeout starts only when its batch is sent, not when it was
                    // queued. An already disposed item is skipped silently.
                    info.StartTimeoutCountdown();
                }
                catch (ObjectDisposedException)
                {
                }
                catch (InvalidOperationException ex)
                {
                    this.logger.LogError(ex, "OnlineScanner.StartTimeoutCountdown: Failed start timeout countdown of {Info}.", info);
                }
            }

            // This is a deferred query, so it is evaluated again each time it is enumerated, by
            // logging and by the API call.
            IEnumerable<OnlineScanRequest> requests = scanInfos.Select(p => new OnlineScanRequest
            {
                MD5Hash = p.Hash,
                FileSignature = p.Data.PeHash,
                FileType = (int)p.Data.FileType
            });

            IReadOnlyDictionary<string, OnlineScanResponse> existedResult = EmptyResult;

            // Without a connection the API is not called, so every item in the batch gets a
            // default OnlineScanResult.
            if (!this.networkConnectivityProvider.IsConnectedToInternet)
            {
                if (this.logger.IsEnabled(LogLevel.Trace))
                    this.logger.LogTrace("The AntivirusApi.OnlineScanAsync method was not called, because of lack of online connection.");
            }
            else
            {
                const int MAX_ERRORS_COUNT = 3;

                bool scanResultObtained = false;
                int apiErrorsCount = 0;

                // Only AntivirusApiException, which SendOnlineScanRequest rethrows, leads to
                // another attempt. Other failures there return an empty result and end the loop as
                // obtained. At most three calls are made.
                while (!scanResultObtained && apiErrorsCount < MAX_ERRORS_COUNT)
                {
                    try
                    {
                        existedResult = await SendOnlineScanRequest(requests, CancellationToken.None).ConfigureAwait(false);
                        scanResultObtained = true;
                    }
                    catch (AntivirusApiException)
                    {
                        apiErrorsCount++;

                        if (this.logger.IsEnabled(LogLevel.Trace))
                            this.logger.LogTrace("AntivirusApiException count: {ApiErrorsCount} of {MaxErrorsCount}.", apiErrorsCount, MAX_ERRORS_COUNT);
                    }
                }

                if (!scanResultObtained && this.logger.IsEnabled(LogLevel.Error))
                {
                    this.logger.LogError("OnlineScanner: OnlineScanAsync failed {MaxErrorsCount} time(s).", MAX_ERRORS_COUNT);
                }
            }

            foreach (IOnlineScannerScanItemInfo info in scanInfos)
            {
                // Items whose hash is missing from the response get a default OnlineScanResult.
                OnlineScanResult result = existedResult.TryGetValue(info.Hash, out OnlineScanResponse response)
                    ? new OnlineScanResult(ToOnlineScanOperationResult(response.MalwareStatus), response.ThreatName)
                    : new OnlineScanResult();

                try
                {
                    info.SetResult(result);
                }
                catch (ObjectDisposedException)
                {
                }
                catch (InvalidOperationException ex)
                {
                    this.logger.LogError(ex, "OnlineScanner.SetResult: failed to set result in {Info}.", info);
                }

                // Each item is destroyed after its result is set, whether or not setting it
                // succeeded, so the hash is free for a new request.
                DestroyScanItemInfo(info);
            }
        }

        private async Task<bool> RefreshAuthToken(CancellationToken cts)
        {
            // An invalid token is not refreshed, and the caller counts this as a failed attempt.
            if (this.authTokenProvider.Value.Equals(AuthToken.Invalid))
            {
                if (this.logger.IsEnabled(LogLevel.Trace))
                    this.logger.LogTrace("[RefreshAuthToken]: Skip refreshing auth token because invalid.");

                return false;
            }

            // A token that has not expired needs no refresh.
            if (!this.authTokenExpirationChecker.IsAuthTokenExpired(this.authTokenProvider.Value))
                return true;

            // Double-checked under sync so only the first concurrent refresher subscribes and
            // resets the event; later ones wait on the same event.
            if (!this.refreshingAuthToken)
            {
                lock (this.sync)
                {
                    if (!this.refreshingAuthToken)
                    {
                        this.refreshingAuthToken = true;
                        this.authTokenProvider.WithChangeNotification().ValueChanged += this.AuthTokenProvider_ValueChanged;

                        this.authTokenRefreshToken.Reset();
                    }
                }
            }

            // The refresh is given 25 seconds. If the token provider never reports a change, the
            // worker thread stops waiting on the event after the same 25 seconds.
            Task waitTask = Task.Delay(TimeSpan.FromSeconds(25), cts);
            Task refreshTask = Task.Run(this.RefreshAuthTokenAndWait, cts);

            // Whichever task completes first decides the outcome. A true result only means the
            // refresh task finished first, not that a new token value was observed.
            Task anyTask = await Task.WhenAny(refreshTask, waitTask).ConfigureAwait(false);

            // Unsubscribing and clearing the flag happen whichever task won, so the next expired
            // check starts a fresh refresh.
            lock (this.sync)
            {
                this.authTokenProvider.WithChangeNotification().ValueChanged -= this.AuthTokenProvider_ValueChanged;
                this.refreshingAuthToken = false;
            }

            if (anyTask == waitTask)
            {
                if (this.logger.IsEnabled(LogLevel.Trace))
                    this.logger.LogTrace("[RefreshAuthToken]: Skip refreshing auth token because has been expired.");

                return false;
            }

            if (this.logger.IsEnabled(LogLevel.Trace))
                this.logger.LogTrace("[RefreshAuthToken]: Wait refreshing auth token.");

            return true;
        }

        private void RefreshAuthTokenAndWait()
        {
            if (this.logger.IsEnabled(LogLevel.Trace))
                this.logger.LogTrace("[RefreshAuthToken]: Refreshing auth token.");

            // Asks the checker to refresh; the new value is reported back through the provider's
            // change notification handled below.
            this.authTokenExpirationChecker.RefreshAuthToken();
            // Blocks until AuthTokenProvider_ValueChanged sets the event, meaning a new token
            // value has arrived, or until 25 seconds have passed.
            this.authTokenRefreshToken.WaitOne(TimeSpan.FromSeconds(25));
        }

        private async Task<IReadOnlyDictionary<string, OnlineScanResponse>> SendOnlineScanRequest(IEnumerable<OnlineScanRequest> requests, CancellationToken token)
        {
            const int MAX_ERRORS_COUNT = 3;

            try
            {
                bool authTokenRefreshed = false;
                int errorsCount = 0;

                // Allows up to three refresh attempts, and each failure is logged with the running
                // count. Example: a false result followed by a true one logs one error with
                // errorsCount 1 and then proceeds to the API call.
                while (!authTokenRefreshed && errorsCount < MAX_ERRORS_COUNT)
                {
                    authTokenRefreshed = await RefreshAuthToken(token).ConfigureAwait(false);

                    if (!authTokenRefreshed)
                        this.logger.LogError("OnlineScanner.{Method} failed. Reason: AuthToken refreshing failed. {Data}, errorsCount: {ErrorsCount}.", nameof(SendOnlineScanRequest), GetLogData(requests), ++errorsCount);
                }

                if (!authTokenRefreshed)
                {
                    this.logger.LogError("OnlineScanner.{Method} failed. Reason: AuthToken refreshing failed. {Data}, maxErrorsCount: {MaxErrorsCount}.", nameof(SendOnlineScanRequest), GetLogData(requests), MAX_ERRORS_COUNT);

                    return EmptyResult;
                }

                // Uses the provider's current token value, read after the refresh.
                IReadOnlyDictionary<string, OnlineScanResponse> response = await this.antivirusApi.OnlineScanAsync(this.authTokenProvider.Value, requests, token).ConfigureAwait(false);

                if (this.logger.IsEnabled(LogLevel.Trace))
                    this.logger.LogTrace("[{Method}]: OnlineScanAsync response: {NewLine}{OnlineScanResponse}.", nameof(SendOnlineScanRequest), Environment.NewLine, string.Join(Environment.NewLine, response.Values.Select(p => $"{{ MD5Hash: '{p.MD5Hash}', MalwareStatus: '{p.MalwareStatus}', ThreatNamer: '{p.ThreatName}' }}")));

                // Responses are cached by their MD5Hash field, so later ScanAsync calls for those
                // hashes are answered from the cache.
                foreach (KeyValuePair<string, OnlineScanResponse> pair in response)
                    this.onlineScannerCache.AddScanResponse(pair.Value.MD5Hash, pair.Value);

                return response;
            }
            catch (OperationCanceledException)
            {
                // Cancellation is logged and ends in the empty result returned below.
                if (this.logger.IsEnabled(LogLevel.Trace))
                    this.logger.LogTrace("[{Method}]: Canceled. {Data}.", nameof(SendOnlineScanRequest), GetLogData(requests));
            }
            catch (AntivirusApiException ex)
            {
                if (this.logger.IsEnabled(LogLevel.Error))
                    this.logger.LogError(ex, "[{Method}]: Failed. {Data}.", nameof(SendOnlineScanRequest), GetLogData(requests));

                // Rethrown so RunScanTaskAsync counts the failure and retries.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is logged and also yields the empty result.
                this.logger.LogError(ex, "[{Method}]: Failed.", nameof(SendOnlineScanRequest));
            }

            return EmptyResult;
        }

        private void AuthTokenProvider_ValueChanged(object sender, ValueEventArgs<IAuthToken> e)
        {
            // Releases RefreshAuthTokenAndWait once a new token value is reported.
            this.authTokenRefreshToken.Set();
        }

        public void Flush()
        {
            List<string> hashes;
            List<Task> tasks;

            lock (this.sync)
            {
                // The snapshot is taken under the lock, so items added later are not waited on.
                hashes = new List<string>(capacity: this.scanItemInfos.Count);
                tasks = new List<Task>(capacity: this.scanItemInfos.Count);

                foreach (KeyValuePair<string, IOnlineScannerScanItemInfo> pair in this.scanItemInfos)
                {
                    hashes.Add(pair.Key);
                    // Marking hashes as pending lets RunScanTasksAsync send the remaining items
                    // even when fewer than MinBatchSize are queued.
                    this.pendingHashes.Add(pair.Key);

                    // Each task uses an infinite timeout and no token, so Flush waits until every
                    // item's task completes.
                    tasks.Add(pair.Value.CreateTask(Timeout.InfiniteTimeSpan, CancellationToken.None));
                }
            }

            if (tasks.Count > 0)
            {
                string messageData = string.Join(separator: ", ", hashes);

                this.logger.LogTrace("Flush: Starting wait for {HashCount} hash({HashList}).", hashes.Count, messageData);

                // Starts the runner so queued items are dequeued; realtime items are dispatched by
                // ScanAsync itself.
                this.taskRunner.Run();

                try
                {
                    // Blocks the calling thread. Failed or cancelled tasks surface as
                    // AggregateException, which is ignored so the flush still finishes and logs.
                    Task.WaitAll(tasks.ToArray());
                }
                catch (AggregateException)
                {
                    // do nothing
                }

                this.logger.LogInformation("Flush: Finish wait for {HashCount} hash({HashList}).", hashes.Count, messageData);
            }
            else
            {
                this.logger.LogInformation("Flush: There are no any hashes to scan.");
            }
        }

        private void ThrowExceptionIfCurrentObjectIsDisposed()
        {
            // Its caller holds sync, so the read is ordered with Dispose setting the flag.
            if (this.isDisposed)
                throw new ObjectDisposedException(this.ObjectDisposedExceptionObjectName);
        }

        private void DestroyScanItemInfo(IOnlineScannerScanItemInfo info)
        {
            lock (this.sync)
            {
                // Idempotent: the result loop and the Cancelled handler can both reach the same
                // item, and only the first one destroys it.
                if (info.IsDestroyed)
                    return;

                info.IsDestroyed = true;

                this.scanItemInfos.Remove(info.Hash);
                this.pendingHashes.Remove(info.Hash);

                // Removes the node only if it is still in a queue list.
                info.QueueNode.List?.Remove(info.QueueNode);
            }

            // Unsubscribing and disposing happen outside the lock.
            info.Cancelled -= this.ScanItemInfo_Cancelled;
            info.Dispose();
        }

        private static string GetLogData(IEnumerable<OnlineScanRequest> requests)
        {
            // Relies on OnlineScanRequest's ToString. Enumerating requests evaluates the deferred
            // query again.
            return string.Join(", ", requests);
        }

        #endregion
    }
}
