/*
 * Takes files through AddFile and raises RescanFile with an item to scan again.
 */
using System;
using Foundation.Common;

namespace Calvotor.Aura.Scanner.OnAccessScan
{
	internal interface IOnAccessFileRescanner : IDisposable
	{
		event EventHandler<ValueEventArgs<FileScanItem>> RescanFile;

		void AddFile(FileScanItem item);
    }
}
