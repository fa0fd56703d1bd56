/*
 * Keeps four after-scan flags as values created in the data container and mirrors them into the
 * shared scan context. The properties read and write those stored values directly. Initialize
 * copies each current value into IScanContext and subscribes to that value's change event, so
 * later writes reach the context without further calls. Dispose detaches the same four handlers,
 * which limits mirroring to the span between the two calls.
 */
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Common.Data.Persistence;
using Foundation.Composition;
using System;
using Suite.Service.Av.Internal;

namespace Suite.Service.Av.Settings
{
	internal sealed class AvSettingsService : IAvSettingsService, IInitializable, IDisposable
	{
		/// <summary>
		/// Each of these four fields is the stored source of truth, and the matching IScanContext
		/// property only holds a copy.
		/// </summary>
		private readonly Valuable<bool> _shutdownAfterScan;

		private readonly Valuable<bool> _shutdownAfterScheduleScan;

		private readonly Valuable<bool> _logOffAfterScan;

		private readonly Valuable<bool> _cleanThreatsAfterScan;

		private readonly IScanContext _scanContext;

		public bool ShutdownAfterScan
		{
			get
			{
				return _shutdownAfterScan.Value;
			}
			set
			{
				_shutdownAfterScan.Value = value;
			}
		}

		public bool LogOffAfterScan
		{
			get
			{
				return _logOffAfterScan.Value;
			}
			set
			{
				_logOffAfterScan.Value = value;
			}
		}

		public bool CleanThreatsAfterScan
		{
			get
			{
				return _cleanThreatsAfterScan.Value;
			}
			set
			{
				_cleanThreatsAfterScan.Value = value;
			}
		}

		public bool ShutdownAfterScheduleScan
		{
			get
			{
				return _shutdownAfterScheduleScan.Value;
			}
			set
			{
				_shutdownAfterScheduleScan.Value = value;
			}
		}

		public AvSettingsService(IDataContainer dataContainer, IScanContext scanContext)
		{
			j3AmrhgkCleVTGdEwA.TKW1L3mlUyvXmg29jA.FDNFEPJLEIOMOMJJOJPJDGMKEKAJIFHHIHNN();
			_scanContext = scanContext;
			// Every flag is created with false as its starting value, so a new data container
			// yields a context with all four options off.
			_shutdownAfterScan = dataContainer.CreateValuable(SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(-128944561 ^ -128943157), false);
			_logOffAfterScan = dataContainer.CreateValuable(SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(-1158069780 << 2 ^ -337311206), false);
			_shutdownAfterScheduleScan = dataContainer.CreateValuable(SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(1657636246 ^ 1657636954), false);
			_cleanThreatsAfterScan = dataContainer.CreateValuable(SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(~66303958 ^ -66304469), false);
		}

		public void Initialize()
		{
			// For each flag, the current value is pushed before subscribing. A stored true for
			// ShutdownAfterScan therefore reaches the context at startup, even though no
			// ValueChanged event fires for it.
			_scanContext.ShutdownAfterScheduleScan = _shutdownAfterScheduleScan.Value;
			_shutdownAfterScheduleScan.ValueChanged += OnShutdownAfterScheduleScanChanged;
			_scanContext.ShutdownAfterScan = _shutdownAfterScan.Value;
			_shutdownAfterScan.ValueChanged += OnShutdownAfterScanChanged;
			_scanContext.LogOffAfterScan = _logOffAfterScan.Value;
			_logOffAfterScan.ValueChanged += OnLogOffAfterScanChanged;
			_scanContext.CleanThreatsAfterScan = _cleanThreatsAfterScan.Value;
			_cleanThreatsAfterScan.ValueChanged += OnCleanThreatsAfterScanChanged;
		}

		public void Dispose()
		{
			// Without these removals, the valuables would keep references to this service and keep
			// writing to the scan context after disposal.
			_shutdownAfterScan.ValueChanged -= OnShutdownAfterScanChanged;
			_logOffAfterScan.ValueChanged -= OnLogOffAfterScanChanged;
			_shutdownAfterScheduleScan.ValueChanged -= OnShutdownAfterScheduleScanChanged;
			_cleanThreatsAfterScan.ValueChanged -= OnCleanThreatsAfterScanChanged;
		}

		/// <summary>
		/// Forwards the new value from the event arguments rather than re-reading the field, so the
		/// context receives exactly the value that was raised.
		/// </summary>
		private void OnShutdownAfterScanChanged(object sender, ValueEventArgs<bool> e)
		{
			_scanContext.ShutdownAfterScan = e.Value;
		}

		private void OnShutdownAfterScheduleScanChanged(object sender, ValueEventArgs<bool> e)
		{
			_scanContext.ShutdownAfterScheduleScan = e.Value;
		}

		private void OnLogOffAfterScanChanged(object sender, ValueEventArgs<bool> e)
		{
			_scanContext.LogOffAfterScan = e.Value;
		}

		private void OnCleanThreatsAfterScanChanged(object sender, ValueEventArgs<bool> e)
		{
			_scanContext.CleanThreatsAfterScan = e.Value;
		}
	}
}
