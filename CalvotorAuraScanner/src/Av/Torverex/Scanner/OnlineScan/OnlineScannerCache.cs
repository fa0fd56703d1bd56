/*
 * Keeps online scan responses keyed by MD5 hash in memory so repeated lookups can skip the cloud
 * service, and persists them through IOnlineScannerCacheStorage. Initialize starts a background
 * Restore that loads still-valid entries from storage and then releases _initializedSignal;
 * TryGetScanResponse and AddScanResponse block on that signal, so no lookup or add touches _cache
 * before restoring has finished. Each add re-arms a one-shot timer, and Dispose writes the cache
 * one last time. Expired entries are skipped on lookup and dropped whenever the cache is loaded or
 * written.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.AuraPlatform.Antivirus.Dto;
using Foundation.Common.Extensions;
using Foundation.Common.Time;
using Foundation.Composition;

namespace Calvotor.Aura.Scanner.OnlineScan
{
    /// <summary>
    ///     Cache to avoid excessive communication with our cloud service.
    /// </summary>
    internal class OnlineScannerCache : IOnlineScannerCache, IInitializable, IDisposable
    {
        private readonly IOnlineScannerSettings _onlineScannerSettings;

        private readonly ICalendarTimeService _calendarTimeService;
        private readonly IOnlineScannerCacheStorage _onlineScannerCacheStorage;
        /// <summary>
        /// Shared by caller threads, the timer callback and Dispose, so it must stay a concurrent
        /// dictionary.
        /// </summary>
        private readonly ConcurrentDictionary<string, OnlineScannerCacheItem> _cache = new();
        /// <summary>
        /// Stays unset until Restore finishes; it is released in a finally block so waiters are
        /// never stuck by a failed restore.
        /// </summary>
        private readonly ManualResetEventSlim _initializedSignal = new();
        /// <summary>
        /// Cancelled by Dispose so any thread blocked on _initializedSignal wakes with
        /// OperationCanceledException instead of waiting forever.
        /// </summary>
        private readonly CancellationTokenSource _destructionCancellationTokenSource = new();
        private readonly Timer _cacheStoreTimer;

        private int _disposed;

        public OnlineScannerCache(
            IOnlineScannerSettings onlineScannerSettings,
            ICalendarTimeService calendarTimeService,
            IOnlineScannerCacheStorage onlineScannerCacheStorage)
        {
            Check.NotNull(onlineScannerSettings, nameof(onlineScannerSettings));
            Check.NotNull(calendarTimeService, nameof(calendarTimeService));
            Check.NotNull(onlineScannerCacheStorage, nameof(onlineScannerCacheStorage));

            _onlineScannerSettings = onlineScannerSettings;
            _calendarTimeService = calendarTimeService;
            _onlineScannerCacheStorage = onlineScannerCacheStorage;

            // Created with infinite due time and period, so it never fires until RescheduleStore
            // arms it.
            _cacheStoreTimer = new Timer(OnCacheStoreTimerCallback, null,
                Timeout.InfiniteTimeSpan,
                Timeout.InfiniteTimeSpan);
        }

        public void Initialize()
        {
            Task.Run(Restore, _destructionCancellationTokenSource.Token);
        }

        public void Dispose()
        {
            // Only the first call sees 0 and goes on; later calls return at once.
            if (Interlocked.Exchange(ref _disposed, 1) == 1)
            {
                return;
            }

            // Cancel comes before the disposals so threads still waiting on the signal are
            // released first.
            _destructionCancellationTokenSource.Cancel();

            _destructionCancellationTokenSource.Dispose();
            _initializedSignal.Dispose();
            _cacheStoreTimer.Dispose();

            // The final write runs after the timer is disposed, so no timer callback is started
            // once Dispose has run.
            Store();
        }

        public bool TryGetScanResponse(string md5Hash, [MaybeNullWhen(false)] out OnlineScanResponse onlineScanResponse)
        {
            try
            {
                // Once Dispose has run, this wait throws OperationCanceledException or
                // ObjectDisposedException, which the filter below swallows, so the lookup reports
                // a miss.
                _initializedSignal.Wait(_destructionCancellationTokenSource.Token);

                // An entry that is present but expired counts as a miss; it stays in _cache until
                // the next Store or Restore filters it out.
                if (_cache.TryGetValue(md5Hash, out var response) && IsValid(response))
                {
                    onlineScanResponse = response.OnlineScanResponse;
                    return true;
                }
            }
            catch (Exception e)
            when ((e is OperationCanceledException) ||
                  (e is ObjectDisposedException))
            {
                // ignore
            }

            onlineScanResponse = null;
            return false;
        }

        public void AddScanResponse(string md5Hash, OnlineScanResponse onlineScanResponse)
        {
            try
            {
                _initializedSignal.Wait(_destructionCancellationTokenSource.Token);

                // A status outside the three handled ones makes Cachable throw
                // ArgumentOutOfRangeException, which the exception filter does not catch, so it
                // reaches the caller.
                if (Cachable(onlineScanResponse))
                {
                    var newItem = new OnlineScannerCacheItem(onlineScanResponse, _calendarTimeService.GetCurrent());
                    // Any earlier response for the same hash is replaced and gets a fresh
                    // timestamp.
                    _cache.AddOrUpdate(md5Hash, newItem, (_, _) => newItem);
                    RescheduleStore();
                }
            }
            catch (Exception e)
            when ((e is OperationCanceledException) ||
                  (e is ObjectDisposedException))
            {
                // ignore
            }
        }

        private static bool Cachable(OnlineScanResponse e)
        {
            return e.MalwareStatus switch
            {
                OnlineScanMalwareStatus.Clean => true,
                OnlineScanMalwareStatus.Malware => true,
                OnlineScanMalwareStatus.Unknown => true,
                _ => throw new ArgumentOutOfRangeException(nameof(e))
            };
        }

        /// <summary>
        /// Clean and Malware entries use CacheLifetime, and Unknown entries use
        /// UnknownCacheLifetime. For example, with CacheLifetime at 24 hours, a Clean entry created
        /// 25 hours ago gives 25 h &lt; 24 h as false and is invalid.
        /// </summary>
        private bool IsValid(OnlineScannerCacheItem e)
        {
            var elapsedSinceCreation = _calendarTimeService.GetCurrent() - e.DateTime;

            return e.OnlineScanResponse.MalwareStatus switch
            {
                OnlineScanMalwareStatus.Clean => elapsedSinceCreation < _onlineScannerSettings.CacheLifetime,
                OnlineScanMalwareStatus.Malware => elapsedSinceCreation < _onlineScannerSettings.CacheLifetime,
                OnlineScanMalwareStatus.Unknown => elapsedSinceCreation < _onlineScannerSettings
                    .UnknownCacheLifetime,
                _ => throw new ArgumentOutOfRangeException(nameof(e))
            };
        }

        private void Store()
        {
            // Expired entries are left out, so the storage file holds only entries that are valid
            // at write time.
            var filteredCache = _cache.Where(e => IsValid(e.Value)).AsDictionary();
            _onlineScannerCacheStorage.Store(filteredCache);
        }

        private void Restore()
        {
            try
            {
                var restoredCache = _onlineScannerCacheStorage.Restore()
                    .Where(e => IsValid(e.Value))
                    .AsDictionary();

                // Only entries that passed IsValid are copied into _cache.
                foreach (var e in restoredCache)
                {
                    _cache.TryAdd(e.Key, e.Value);
                }
            }
            finally
            {
                _initializedSignal.Set();
            }
        }

        private void RescheduleStore()
        {
            // The due time is reset on every add and the period is infinite. A burst of adds
            // therefore produces a single write, CacheStoreTimeout after the last one.
            _cacheStoreTimer.Change(
                _onlineScannerSettings.CacheStoreTimeout,
                Timeout.InfiniteTimeSpan);
        }

        private void OnCacheStoreTimerCallback(object? state)
        {
            Store();
        }
    }
}
