/*
 * Describes a disposable scanner that scans one file synchronously and returns its result.
 */
using System;

namespace Calvotor.Aura.Scanner.OnAccessScan
{
	internal interface IOnAccessImmediateFileScanner: IDisposable
	{
		FileScanResult ScanFile(FileScanItem file);
	}
}
