/*
 * Provides a file path for online scanner cache storage.
 */
namespace Calvotor.Aura.Scanner.OnlineScan
{
	internal interface IOnlineScannerCacheStoragePathProvider
	{
		string FilePath { get; }
	}
}
