/*
 * Runs an update merge each time the engine updater requests one, but first waits until any
 * on-demand scan has completed. Initialize subscribes the request handler and Dispose unsubscribes
 * it and cancels any wait still pending. A request arriving while a merge is running is dropped,
 * not queued. MergeStarted and MergeCompleted bracket the merge call, and exceptions are reported
 * instead of rethrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Calvotor.Abstractions.OnDemandScan;
using Calvotor.Aura.Communicator.Services;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Diagnostics;
using Foundation.Common.Threading;
using Foundation.Composition;

namespace Calvotor.Aura.Manager.Update.EngineUpdater
{
   internal class AuraEngineUpdateMerger : IAuraEngineUpdateMerger, IContainerScopeService, IDisposable
   {
      private readonly IAuraEngineUpdater                _engineUpdater;
      private readonly IUpdateMergeService                _updateMergeService;
      private readonly IOnDemandScanStateProvider        _scanStateProvider;
      /// <summary>
      /// Cancelled by Dispose so that a handler still waiting for a scan stops waiting.
      /// </summary>
      private readonly CancellationTokenSource           _disposeCancellation;
      /// <summary>
      /// 1 while a merge is in progress, 0 otherwise; changed only through Interlocked.
      /// </summary>
      private          int                               _isMerging;
      private          int                               _isDisposed;

      public AuraEngineUpdateMerger(IAuraEngineUpdater auraEngineUpdater, IUpdateMergeService updateMergeService, IOnDemandScanStateProvider onDemandScanStateProvider)
      {
         Check.NotNull(auraEngineUpdater, nameof(auraEngineUpdater));
         Check.NotNull(updateMergeService, nameof(updateMergeService));
         Check.NotNull(onDemandScanStateProvider, nameof(onDemandScanStateProvider));

         _engineUpdater = auraEngineUpdater;
         _updateMergeService = updateMergeService;
         _scanStateProvider = onDemandScanStateProvider;
         _disposeCancellation = new CancellationTokenSource();
      }

      public event EventHandler MergeStarted;
      public event EventHandler MergeCompleted;

      /// <summary>
      /// Must be called before any request is handled; calling it twice would subscribe the handler
      /// twice.
      /// </summary>
      public void Initialize()
      {
         _engineUpdater.MergeRequested += OnMergeRequested;
      }

      public void Dispose()
      {
         // Only the first call gets 0 back, so repeated Dispose calls do nothing.
         if (Interlocked.Exchange(ref _isDisposed, 1) == 0)
         {
            _engineUpdater.MergeRequested -= OnMergeRequested;
            _disposeCancellation.Cancel();
            _disposeCancellation.Dispose();
         }
      }

      /// <summary>
      /// Nothing awaits an async void handler, so the outer catch reports every failure.
      /// </summary>
      private async void OnMergeRequested(object sender, ValueEventArgs<Calvotor.Aura.Communicator.Models.UpdateMergeType> e)
      {
         if (Interlocked.Exchange(ref this._isMerging, 1) == 0)
         {
            try
            {
               // If Dispose cancels this wait, the cancellation exception goes to the catch below
               // and no merge runs.
               await WaitForOnDemandScanIfInProgressAsync(_disposeCancellation.Token).ConfigureAwait(false);
               MergeStarted.SafeInvoke(this, EventArgs.Empty);

               try
               {
                  this._updateMergeService.MergeUpdate(e.Value);
               }
               finally
               {
                  // Raised even when the merge throws.
                  MergeCompleted.SafeInvoke(this, EventArgs.Empty);
               }
            }
            catch (Exception ex)
            {
               ExceptionPolicy.ReportException(ex);
            }
            finally
            {
               // Reset so that later requests can merge again.
               Interlocked.Exchange(ref this._isMerging, 0);
            }
         }
      }

      private async ValueTask WaitForOnDemandScanIfInProgressAsync(CancellationToken token)
      {
         if (this._scanStateProvider.State != AvOnDemandScanState.Completed)
         {
            // This local source lets the method end its own wait once it sees the scan complete.
            using (var cts = new CancellationTokenSource())
            using (var mergedCts = CancellationTokenSource.CreateLinkedTokenSource(token, cts.Token))
            {
               var eventTask = TaskServices.WaitForEventAsync<ValueEventArgs<AvOnDemandScanState>>(
                  h => _scanStateProvider.StateChanged += h,
                  h => _scanStateProvider.StateChanged -= h,
                  args => args.Value == AvOnDemandScanState.Completed,
                  mergedCts.Token);

               // Re-checking after subscribing covers a scan that completed before the handler was
               // attached, which would otherwise leave the wait hanging.
               if (this._scanStateProvider.State == AvOnDemandScanState.Completed)
               {
                  cts.Cancel();
               }

               // Only cancellation from the local source is swallowed; cancellation from disposal
               // propagates.
               try
               {
                  await eventTask.ConfigureAwait(false);
               }
               catch (OperationCanceledException) when (cts.IsCancellationRequested)
               {
                  // Scan completed
               }
            }
         }
      }
   }
}
