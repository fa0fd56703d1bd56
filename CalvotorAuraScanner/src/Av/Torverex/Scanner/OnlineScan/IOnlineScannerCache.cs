/*
 * Caches online scan responses keyed by MD5 hash. When TryGetScanResponse returns false, its out
 * value may be null.
 */
using System.Diagnostics.CodeAnalysis;
using Foundation.AuraPlatform.Antivirus.Dto;

namespace Calvotor.Aura.Scanner.OnlineScan
{
	internal interface IOnlineScannerCache
	{
		bool TryGetScanResponse(string md5Hash, [MaybeNullWhen(false)] out OnlineScanResponse onlineScanResponse);

		void AddScanResponse(string md5Hash, OnlineScanResponse onlineScanResponse);
	}
}
