/*
 * Queues ransomware scan items and processes them on worker threads, each holding its own
 * transient scanner instance from the factory that is disposed when its thread param is destroyed.
 * For each item, HandleItem starts a scan that also verifies online, and a Suspicious or Detected
 * first verdict raises NeedTerminateDetected with a fresh threat id. The final verdict is read
 * either inline or on a pooled task, and a Detected result raises NeedQuarantineDetected with that
 * same id. RansomwareScanFinished is raised for every item whose completion action runs, whether
 * that action succeeds or fails.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Diagnostics;
using Foundation.Common.Threading;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Microsoft.Extensions.Logging;
using Calvotor.Aura.Communicator.Communication.Models;
using Calvotor.Aura.Scanner.OnlineScan;
using Calvotor.Scanner.Scanner;

namespace Calvotor.Aura.Scanner.OnAccessScan {

internal class OnAccessRansomwareScanner : OnAccessDeferredHandler<RansomwareScanItem, IRansomwareScannerInstance>, IOnAccessRansomwareScanner {

    private static readonly String[] PriorityRansomPaths;

    private static readonly String[] PriorityRansomExtraPaths;

    private readonly ILogger _logger;

    private readonly IFactory<IRansomwareScannerInstance> _scannerInstanceFactory;

    private readonly IRansomwareOnlineScannerProxy _ransomwareOnlineScannerProxy;

    private readonly IOnAccessScanSettings _settings;

    private readonly IThreatIdGenerator _threatIdGenerator;

    /// <summary>
    /// Holds the background tasks started for asynchronous scans. DisposeManaged disposes it after
    /// the base handler.
    /// </summary>
    private readonly TaskPool _taskPool;

    private event EventHandler<RansomwareScannerNeedTerminateDetectedEventArgs> _needTerminateDetected;

    private event EventHandler<RansomwareScannerNeedQuarantineDetectedEventArgs> _needQuarantineDetected;

    private event EventHandler<ValueEventArgs<RansomwareScanItem>> _ransomwareScanFinished;

    public event EventHandler<RansomwareScannerNeedTerminateDetectedEventArgs> NeedTerminateDetected

    {

    add => this._needTerminateDetected += value;

    remove => this._needTerminateDetected -= value;

    }

    public event EventHandler<RansomwareScannerNeedQuarantineDetectedEventArgs> NeedQuarantineDetected

    {

    add => this._needQuarantineDetected += value;

    remove => this._needQuarantineDetected -= value;

    }

    public event EventHandler<ValueEventArgs<RansomwareScanItem>> RansomwareScanFinished

    {

    add => this._ransomwareScanFinished += value;

    remove => this._ransomwareScanFinished -= value;

    }

    /// <summary>
    /// The worker count is read from settings each time this property is accessed.
    /// </summary>
    protected override int ThreadsCount => this._settings.RansomwareScanningThreadsCount;

    static OnAccessRansomwareScanner()
    {
      PriorityRansomPaths = new String[] { "", "" };
      PriorityRansomExtraPaths = new String[] { "" };
    }

    public OnAccessRansomwareScanner(ILogger<OnAccessRansomwareScanner> logger, IFactory<IRansomwareScannerInstance> scannerInstanceFactory, IRansomwareOnlineScannerProxy ransomwareOnlineScannerProxy, IOnAccessScanSettings settings, IThreatIdGenerator threatIdGenerator) : 
            base(logger)
    {
      this._taskPool = new TaskPool();
      Check.NotNull(logger, (nameof (logger)));
      Check.NotNull(scannerInstanceFactory, (nameof (scannerInstanceFactory)));
      Check.NotNull(ransomwareOnlineScannerProxy, (nameof (ransomwareOnlineScannerProxy)));
      Check.NotNull(settings, (nameof (settings)));
      Check.NotNull(threatIdGenerator, (nameof (threatIdGenerator)));
      this._logger = logger;
      this._scannerInstanceFactory = scannerInstanceFactory;
      this._ransomwareOnlineScannerProxy = ransomwareOnlineScannerProxy;
      this._settings = settings;
      this._threatIdGenerator = threatIdGenerator;
    }

    /// <summary>
    /// Strips the drive or share root, then compares the remaining directory against
    /// PriorityRansomPaths by case-insensitive equality. A file with no directory part is instead
    /// matched by prefix against PriorityRansomExtraPaths. Example: "C:\a\b.txt" becomes "a\b.txt"
    /// with directory "a", while "C:\b.txt" becomes "b.txt" and takes the prefix branch.
    /// </summary>
    public bool GetIsPriorityScanItem(RansomwareScanItem item)
    {
      var file = item.File;
      var root = Path.GetPathRoot(file);
      file = file.Remove(0, root.Length);
      var directory = Path.GetDirectoryName(file);
      if (!string.IsNullOrEmpty(directory))
        return OnAccessRansomwareScanner.PriorityRansomPaths.Any(p => p.Equals(directory, StringComparison.OrdinalIgnoreCase));
      return OnAccessRansomwareScanner.PriorityRansomExtraPaths.Any(p => file.StartsWith(p, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// This only queues the item, and the scan itself happens later in HandleItem.
    /// </summary>
    public void ScanProcess(RansomwareScanItem item)
    {
      this.AddItem(item);
    }

    /// <summary>
    /// Base disposal runs first, then the task pool is disposed.
    /// </summary>
    protected override void DisposeManaged()
    {
      base.DisposeManaged();
      this._taskPool.Dispose();
    }

    /// <summary>
    /// Each worker thread gets its own transient instance, so scanner state is not shared across
    /// threads.
    /// </summary>
    protected override IRansomwareScannerInstance CreateThreadParam()
    {
      return this._scannerInstanceFactory.CreateTransient<IRansomwareScannerInstance>();
    }

    protected override void DestroyThreadParam(IRansomwareScannerInstance scannerInstance)
    {
      scannerInstance.Dispose();
    }

    /// <summary>
    /// Any exception while starting the scan or raising the termination event is logged and
    /// reported by the outer catch. In that case the completion action never runs and
    /// RansomwareScanFinished is not raised.
    /// </summary>
    protected override void HandleItem(RansomwareScanItem item, IRansomwareScannerInstance scannerInstance, CancellationToken token)
    {
      try
      {
        RansomwareDetectionType detectionType;
        // The online priority is always High. getScanResult later supplies the final result, and
        // isAsyncScan decides whether that result is read on the pool or inline.
        var isAsyncScan = this._ransomwareOnlineScannerProxy.StartScanRansomwareAndVerifyOnline(scannerInstance, item, e => OnlineScanPriority.High, this._settings.OnlineRansomwareScanTimeout, token, out detectionType, out Func<RansomwareScanResult> getScanResult);
        var guid = new Guid?();
        // Only these two first verdicts get a threat id, so the later quarantine event carries the
        // same id as the termination event.
        if (detectionType == RansomwareDetectionType.Suspicious || detectionType == RansomwareDetectionType.Detected)
        {
          guid = new Guid?(this._threatIdGenerator.GenerateId());
          this._needTerminateDetected.SafeInvoke(this, new RansomwareScannerNeedTerminateDetectedEventArgs(guid.Value, item.ProcessName, Convert.ToInt32(item.ProcessId)));
        }
        Action action = () =>
    {
      try
      {
        var scanResult = getScanResult();
        if (scanResult.ScanResult != RansomwareDetectionType.Detected)
          return;
        // A final Detected verdict with no id from the first stage throws here, and the catch
        // below logs and reports it.
        var violationId = guid ?? throw new InvalidOperationException("ViolationId must be initialized to convert nullable Guid to Guid.");
        this._needQuarantineDetected.SafeInvoke(this, new RansomwareScannerNeedQuarantineDetectedEventArgs(violationId, scanResult));
      }
      catch (Exception ex)
      {
        this._logger.LogError(ex, "Ransomware scan failed.");
        ExceptionPolicy.ReportException(ex);
      }
      finally
      {
        // This runs on success, early return and failure alike, so listeners hear of every
        // completion action that ran.
        this._ransomwareScanFinished?.Invoke(this, ValueEventArgs.Create<RansomwareScanItem>(item));
      }
    };
        // An asynchronous result is read on a pool task started with CancellationToken.None, which
        // frees the worker thread. Otherwise the action runs inline on this thread.
        if (isAsyncScan)
          this._taskPool.AddTask(Task.Run(action, CancellationToken.None));
        else
          action();
      }
      catch (Exception ex)
      {
        this._logger.LogError(ex, "on access ransomware scan failed.");
        ExceptionPolicy.ReportException(ex);
      }
    }

}

}
