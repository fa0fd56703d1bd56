/*
 * Loads and saves the whole online scanner cache as a dictionary of items keyed by string.
 */
using System.Collections.Generic;

namespace Calvotor.Aura.Scanner.OnlineScan
{
	internal interface IOnlineScannerCacheStorage
	{
		IReadOnlyDictionary<string, OnlineScannerCacheItem> Restore();

		void Store(IReadOnlyDictionary<string, OnlineScannerCacheItem> records);
	}
}
