using System;
using System.Threading.Tasks;
using Calvotor.Abstractions.OnUsbScan;
using Calvotor.Aura.Communicator.Communication.Models;
using Calvotor.Aura.Communicator.Services;
using Foundation.Annotations;
using Foundation.Common;
using Microsoft.Extensions.Logging;

namespace Calvotor.Aura.UsbManager
{
    /// <summary>
    /// Runs the engine's USB monitoring while the engine runs and relays what it reports.
    /// </summary>
    internal sealed class USBScanManager : IUSBScanManager, IUSBScanManagerInternal, IDisposable
    {
        private readonly ILogger _logger;
        private readonly IUSBScanService _usbScanService;
        private readonly object _lock = new object();
        /// <summary>
        /// Starts at Stopped. Only the two scanner methods change it, and always under _lock.
        /// </summary>
        private USBMonitorStatus _state = USBMonitorStatus.Stopped;
        private Task? _monitoring;

        public USBScanManager(ILogger<USBScanManager> logger, IUSBScanService usbScanService)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(usbScanService, nameof(usbScanService));

            _logger = logger;
            _usbScanService = usbScanService;
        }

        public event EventHandler<ValueEventArgs<USBScanActionData>>? USBScanDataReceived;

        public event EventHandler<ValueChangedEventArgs<USBMonitorStatus>>? StateChanged;

        public USBMonitorStatus State
        {
            get => _state;
            private set
            {
                // Setting the same value does nothing, so StateChanged fires only on a real
                // change.
                if (_state == value)
                {
                    return;
                }

                var oldState = _state;
                _state = value;
                _logger.LogDebug("USB monitoring: {OldState} -> {NewState}", oldState, value);
                // Raised while _lock is held, since both callers hold it. A handler that calls
                // these methods from another thread waits until this call returns.
                StateChanged.SafeInvoke(this, new ValueChangedEventArgs<USBMonitorStatus>(oldState, value));
            }
        }

        /// <summary>
        /// Starts monitoring; the monitoring task stays pending while monitoring runs, so it is kept
        /// rather than awaited.
        /// </summary>
        public void InitializeUSBScanner()
        {
            lock (_lock)
            {
                // _monitoring stays set even when State is Failed, so a repeat call does nothing
                // until UninitializeUSBScanner runs.
                if (_monitoring != null)
                {
                    return;
                }

                // Subscribed before monitoring starts, so the first reports are relayed.
                _usbScanService.USBScanReceived += OnUSBScanReceived;
                _monitoring = _usbScanService.InitialiseUSBMonitoringAsync();
                // Only a task that is already faulted on return gives Failed. A task that faults
                // later leaves State at Success.
                State = _monitoring.IsFaulted ? USBMonitorStatus.Failed : USBMonitorStatus.Success;
            }
        }

        public void UninitializeUSBScanner()
        {
            lock (_lock)
            {
                if (_monitoring == null)
                {
                    return;
                }

                // Unsubscribed first, so nothing is relayed while monitoring stops.
                _usbScanService.USBScanReceived -= OnUSBScanReceived;
                try
                {
                    // Blocks the caller, still holding _lock, until the engine stops monitoring.
                    _usbScanService.UninitializeUSBMonitoringAsync().GetAwaiter().GetResult();
                }
                catch (InvalidOperationException e)
                {
                    // The engine was closed first, and its monitoring ended with it.
                    _logger.LogDebug(e, "USB monitoring ended with the engine");
                }

                // Reached after success or InvalidOperationException. Any other exception leaves
                // _monitoring set and State unchanged.
                _monitoring = null;
                State = USBMonitorStatus.Stopped;
            }
        }

        public void Dispose()
        {
            // UninitializeUSBScanner returns early when not monitoring, so Dispose can run more
            // than once.
            UninitializeUSBScanner();
        }

        private void OnUSBScanReceived(object? sender, ValueEventArgs<USBScanActionData> e)
        {
            // The sender becomes this manager. The event data is passed on unchanged.
            USBScanDataReceived.SafeInvoke(this, e);
        }
    }
}
