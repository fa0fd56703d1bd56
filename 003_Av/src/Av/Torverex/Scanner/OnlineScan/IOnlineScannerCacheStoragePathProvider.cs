namespace Av.Torverex.Scanner.OnlineScan
{
	internal interface IOnlineScannerCacheStoragePathProvider
	{
		string FilePath { get; }
	}
}
