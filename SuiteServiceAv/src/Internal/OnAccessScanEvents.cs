/*
 * Turns quarantine additions made by real-time scanners into synthetic memory-scan Started and
 * Completed event pairs. Under _gate, each qualifying ItemsAdded batch is merged into one pending
 * ScanInfo and item count, and then the debounce action is invoked. FinalizeScan, which runs
 * through that action with a five-second delay, takes and resets the pending state and raises both
 * events. Batches are seen only between Initialize and Dispose.
 */
using System;
using System.Threading;
using Calvotor.Abstractions.Quarantine;
using Calvotor.Abstractions.Scanner;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Time;
using Foundation.Composition;
using Suite.Common.Av;

namespace Suite.Service.Av.Internal
{
	internal sealed class OnAccessScanEvents : IScanEvents, IContainerScopeService, IDisposable
	{
		private readonly ICalendarTimeService _calendarTimeService;
		private readonly IQuarantineContents _quarantineContents;
		private readonly IScannerCatalog _scannerCatalog;
		/// <summary>
		/// Guards _currentScanInfo and _currentItemsCount, which both the handler and FinalizeScan
		/// read and write.
		/// </summary>
		private readonly object _gate;
		private readonly DebounceAction _endScanDebounceAction;
		private ScanInfo _currentScanInfo;
		private int _currentItemsCount;
		public event EventHandler<ValueEventArgs<ScanInfo>> Started;
		public event EventHandler<ValueEventArgs<ScanInfo>> Completed;
		/// <summary>
		/// Handlers added to Canceled, Paused and Resumed are discarded, so these events never
		/// fire.
		/// </summary>
		public event EventHandler<ValueEventArgs<ScanInfo>> Canceled { add { } remove { } }
		public event EventHandler<ValueEventArgs<ScanInfo>> Paused { add { } remove { } }
		public event EventHandler<ValueEventArgs<ScanInfo>> Resumed { add { } remove { } }

		public OnAccessScanEvents(ICalendarTimeService calendarTimeService, IQuarantineContents quarantineContents, IScannerCatalog scannerCatalog)
		{
			Check.NotNull( calendarTimeService, nameof( calendarTimeService ) );
			Check.NotNull( quarantineContents, nameof( quarantineContents ) );
			Check.NotNull( scannerCatalog, nameof( scannerCatalog ) );

			_calendarTimeService = calendarTimeService;
			_quarantineContents = quarantineContents;
			_scannerCatalog = scannerCatalog;

			_gate = new object();
			_endScanDebounceAction = DebounceAction.Create( FinalizeScan, TimeSpan.FromSeconds( 5 ) );
		}

		public void Initialize()
		{
			_quarantineContents.ItemsAdded += HandleQuarantineContentsItemsAdded;
		}

		public void Dispose()
		{
			_quarantineContents.ItemsAdded -= HandleQuarantineContentsItemsAdded;
			_endScanDebounceAction.Dispose();
		}

		private void FinalizeScan(int itemsAddedCount)
		{
			var now = DateTimeOffset.Now;
			ScanInfo scanInfo;
			int itemsCount;

			lock ( _gate )
			{
				// If nothing is pending, a fresh on-access memory scan starting now is built so
				// that both events still fire.
				scanInfo = _currentScanInfo ?? new ScanInfo
				{
					StartTime = now,
					ScanType = ScanType.Memory,
					ActionMetadata = new ScanActionMetadata( AntivirusReason.OnAccess ),
				};
				_currentScanInfo = null;
				itemsCount = _currentItemsCount;
				_currentItemsCount = 0;
			}

			// Both events are raised after the lock is released, so new batches can start the next
			// pending scan meanwhile.
			Started.SafeInvoke( this, new ValueEventArgs<ScanInfo>( scanInfo ) );
			// Both counts take the summed items: batches of 3 and 2 before finalizing give 5 files
			// scanned and 5 threats found.
			scanInfo = scanInfo with
			{
				EndTime = now,
				FilesScannedCount = itemsCount,
				ThreatsFound = itemsCount,
				ElapsedTime = Timeout.InfiniteTimeSpan
			};
			Completed.SafeInvoke( this, new ValueEventArgs<ScanInfo>( scanInfo ) );
		}

		private void HandleQuarantineContentsItemsAdded(object sender, QuarantineItemsAddEventArgs e)
		{
			if ( _scannerCatalog.TryGetScanner( e.ScannerId, out var scanner ) && scanner.Type == ScannerType.RealTime )
			{
				lock ( _gate )
				{
							_currentScanInfo ??= new ScanInfo
							{
								StartTime = _calendarTimeService.GetCurrent(),
								ScanType = ScanType.Memory,
								ActionMetadata = new ScanActionMetadata( AntivirusReason.OnAccess ),
							};
					_currentItemsCount += e.Items.Count;
					// Items become Quarantined threats only when the pending ScanInfo has a
					// Threats collection, but the count grows either way.
					if ( _currentScanInfo.Threats is { } threats )
					{
						foreach ( var item in e.Items )
						{
							threats.Add( item.ToThreat( ThreatResolution.Quarantined ) );
						}
					}
				}
				// Invoked outside the lock once per qualifying batch.
				_endScanDebounceAction.Invoke();
			}
		}
	}
}
