/*
 * Exposes progress figures for the current scan to a view by reading each value straight from
 * ICurrentScanData rather than caching it. Bindings pair each source property with its same-named
 * property here, so changes on the scan data show up on this view model.
 */
using System;
using System.Collections.Generic;
using Suite.Client.Av;
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
	internal sealed class ScanInfoViewModel : ViewModel,
		IScanInfoViewModel
	{
		private readonly ICurrentScanData _currentScanData;

		public ScanInfoViewModel(ICurrentScanData currentScanData)
		{
			_currentScanData = currentScanData;
		}

		/// <summary>
		/// Each getter reads the source on every access, so values are always current.
		/// </summary>
		public long FilesDiscoveredCount => _currentScanData.FilesDiscoveredCount;

		public long FilesScannedCount => _currentScanData.FilesScannedCount;

		public long ThreatsFound => _currentScanData.ThreatsFound;

		public DateTimeOffset StartedAt => _currentScanData.StartedAt;

		public string LastScannedFile => _currentScanData.LastScannedFile;

		public string OneOfScanningFile => _currentScanData.OneOfScanningFile;

		public TimeSpan ElapsedTime => _currentScanData.ElapsedTime;

		protected override IEnumerable<IDisposable> ProvideSubscriptions()
		{
			// A property added to this class also needs its own Bind line here, or the view will
			// not see its changes.
			yield return Bind(() => _currentScanData.ThreatsFound, () => ThreatsFound);
			yield return Bind(() => _currentScanData.FilesDiscoveredCount, () => FilesDiscoveredCount);
			yield return Bind(() => _currentScanData.FilesScannedCount, () => FilesScannedCount);
			yield return Bind(() => _currentScanData.StartedAt, () => StartedAt);
			yield return Bind(() => _currentScanData.LastScannedFile, () => LastScannedFile);
			yield return Bind(() => _currentScanData.OneOfScanningFile, () => OneOfScanningFile);
			yield return Bind(() => _currentScanData.ElapsedTime, () => ElapsedTime);
		}
	}
}
