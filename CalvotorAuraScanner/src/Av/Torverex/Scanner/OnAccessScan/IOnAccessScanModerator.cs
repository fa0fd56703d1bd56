/*
 * Coordinates on-access scan bookkeeping. Immediate and deferred scans of an item each begin with
 * a Try call and finish with a matching End call, which takes either a result or an exception.
 */
using System;
using System.Threading.Tasks;

namespace Calvotor.Aura.Scanner.OnAccessScan
{
	internal interface IOnAccessScanModerator
	{
		bool TryStartImmediate(FileScanItem item, out Task<FileScanResult> scanTask);

		bool TryAddDeferred(FileScanItem item, out Task<FileScanResult> scanTask);

		bool TryStartDeferred(FileScanItem item);

		void EndImmediate(FileScanItem item, FileScanResult scanResult);

		void EndImmediate(FileScanItem item, Exception exception);

		void EndDeferred(FileScanItem item, FileScanResult scanResult);

		void EndDeferred(FileScanItem item, Exception exception);

		/// <summary>
		/// As with the Try start calls, the bool tells the caller whether handling of this result
		/// may begin.
		/// </summary>
		bool TryStartScanResultHandling(FileScanResult scanResult);

		void Clear(FileScanResult scanResult);

		void ClearAll();
	}
}
