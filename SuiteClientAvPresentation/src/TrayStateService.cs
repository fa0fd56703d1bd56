/*
 * Mirrors antivirus database-update and on-demand-scan activity onto the taskbar progress
 * indicator. Initialize subscribes to property changes on the status, update and scan-data
 * sources, then queues one first Update on the thread pool so the taskbar shows the current state
 * without waiting for a change. Dispose removes the same three handlers. Every trigger funnels
 * into Update, which picks a single display state under a lock and hands the matching SetProgress
 * call to the UI-thread scheduler. A running update takes priority over any scan state.
 */
using System;
using System.Threading.Tasks;
using Calvotor.Abstractions;
using Calvotor.Abstractions.OnDemandScan;
using Calvotor.Abstractions.Update;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.Window;
using Suite.Client.Settings;
using Suite.Common.Av;

namespace Suite.Client.Av.Presentation
{
    internal class TrayStateService : IContainerScopeService, IDisposable
    {
        private readonly ICurrentScanData _currentScanData;
        private readonly IAntivirusUpdateInfo _antivirusUpdateInfo;
        private readonly ITaskBarControls _taskBarControls;
        private readonly IUIThreadScheduler _dispatcherScheduler;
        private readonly IAntivirusStatusInfo _antivirusStatusInfo;
        /// <summary>
        /// Serializes Update, which can run from the initial pool task and from change handlers at
        /// once, so choosing a state and scheduling its taskbar call happen one caller at a time.
        /// </summary>
        private readonly object _lock = new object();

        public TrayStateService(ICurrentScanData currentScanData, IAntivirusUpdateInfo antivirusUpdateInfo, ITaskBarControls taskBarControls, IUIThreadScheduler dispatcherScheduler, IAntivirusStatusInfo antivirusStatusInfo)
        {
            Check.NotNull(currentScanData, nameof(currentScanData));
            Check.NotNull(antivirusUpdateInfo, nameof(antivirusUpdateInfo));
            Check.NotNull(taskBarControls, nameof(taskBarControls));
            Check.NotNull(dispatcherScheduler, nameof(dispatcherScheduler));
            Check.NotNull(antivirusStatusInfo, nameof(antivirusStatusInfo));

            _currentScanData = currentScanData;
            _antivirusUpdateInfo = antivirusUpdateInfo;
            _taskBarControls = taskBarControls;
            _dispatcherScheduler = dispatcherScheduler;
            _antivirusStatusInfo = antivirusStatusInfo;
        }

        public void Initialize()
        {
            _antivirusStatusInfo.PropertyChanged += OnEngineStateChanged;
            _antivirusUpdateInfo.PropertyChanged += OnUpdateChanged;
            _currentScanData.PropertyChanged += OnScanChanged;

            // Runs on the thread pool rather than inline, so Initialize returns without waiting
            // for the first evaluation.
            Task.Run(Update);
        }

        public void Dispose()
        {
            _antivirusStatusInfo.PropertyChanged -= OnEngineStateChanged;
            _antivirusUpdateInfo.PropertyChanged -= OnUpdateChanged;
            _currentScanData.PropertyChanged -= OnScanChanged;
        }

        /// <summary>
        /// Only Reason and Progress trigger a refresh, because those are the two scan values the
        /// scan displays read; other scan properties are ignored.
        /// </summary>
        private void OnScanChanged(object e, System.ComponentModel.PropertyChangedEventArgs o)
        {
            switch (o.PropertyName)
            {
                case nameof(ICurrentScanData.Reason):
                case nameof(ICurrentScanData.Progress):
                    Update();
                    break;
            }
        }

        private void OnUpdateChanged(object e, System.ComponentModel.PropertyChangedEventArgs o)
        {
            if (o.PropertyName == nameof(IAntivirusUpdateInfo.UpdateState))
            {
                Update();
            }
        }

        /// <summary>
        /// Reacts only to ScanState, the value Update switches on to choose between scanning,
        /// paused and idle.
        /// </summary>
        private void OnEngineStateChanged(object e, System.ComponentModel.PropertyChangedEventArgs o)
        {
            if (o.PropertyName == nameof(IAntivirusStatusInfo.ScanState))
            {
                Update();
            }
        }

        private void Update()
        {
            lock (_lock)
            {
                // An update counts as running while its state is anything but None and its
                // progress has not reached Completed. For example, a non-None state at Completed
                // falls through to the scan branch below, so a finished update no longer hides a
                // scan.
                if (_antivirusUpdateInfo.UpdateState != EngineUpdateState.None && _antivirusUpdateInfo.UpdateProgress != Foundation.Common.Percentage.Completed)
                {
                    _dispatcherScheduler.Invoke(OnUpdating);
                    return;
                }

                // Any scan state other than Scanning or Paused, including idle, clears the
                // indicator.
                switch (_antivirusStatusInfo.ScanState)
                {
                    case AvOnDemandScanState.Scanning:
                        _dispatcherScheduler.Invoke(OnOnDemandScan);
                        break;

                    case AvOnDemandScanState.Paused:
                        _dispatcherScheduler.Invoke(OnPausingScan);
                        break;

                    default:
                        _dispatcherScheduler.Invoke(OnNoScan);
                        break;
                }
            }
        }

        private void OnUpdating()
        {
            _taskBarControls.SetProgress(TaskbarProgressState.Normal, _antivirusUpdateInfo.UpdateProgress, Tray.Title_UpdateDatabase_Msg);
        }

        private void OnOnDemandScan()
        {
            _taskBarControls.SetProgress(TaskbarProgressState.Normal, _currentScanData.Progress, ScanStatusMessageHelper.GetMessage(_currentScanData.Reason, false));
        }

        private void OnPausingScan()
        {
            // Same as the scanning display, but with the Warning state and the message helper's
            // paused flag set, so a paused scan keeps its progress while being shown differently.
            _taskBarControls.SetProgress(TaskbarProgressState.Warning, _currentScanData.Progress, ScanStatusMessageHelper.GetMessage(_currentScanData.Reason, true));
        }

        private void OnNoScan()
        {
            // Resets all three values, so no leftover update or scan percentage and text remain
            // once activity stops.
            _taskBarControls.SetProgress(TaskbarProgressState.None, Foundation.Common.Percentage.Zero, string.Empty);
        }
    }
}
