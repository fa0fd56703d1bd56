/*
 * Declares a disposable collection that accepts folder and file paths, lets file paths be taken
 * with a timeout and cancellation token, and reports an overall item count.
 */
using System;
using System.Threading;

namespace Calvotor.Scanner.OnDemandScan.CatalogCollection;

public interface IOnDemandScannerItemsCollection : IDisposable
{
    long OverallItemsCount { get; }
    bool TryAddFolder(string path);
    bool TryAddFile(string path);
    bool TryTakeFile(out string path, int timeout, CancellationToken cancellationToken);
    void CompleteAdding();
}
