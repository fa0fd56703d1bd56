/*
 * Declares a disposable and async-disposable walker over a list of root paths that either feeds an
 * items collection or only counts files through a callback.
 */
using System;
using System.Collections.Immutable;
using System.Threading;
using Calvotor.Abstractions.OnDemandScan;
using Calvotor.Scanner.OnDemandScan.CatalogCollection;

namespace Calvotor.Scanner.OnDemandScan
{
    interface IOnDemandScanPathsEnumerator : IDisposable, IAsyncDisposable
    {
        void FillItemsCollection(IImmutableList<string> paths,
            IOnDemandScannerItemsCollection itemsCollection,
            EventWaitHandle runEvent,
            CancellationToken cancellationToken);

        /// <summary>
        /// Reports files by invoking incrementFileCounter rather than filling a collection, and
        /// takes the same wait handle and cancellation token as FillItemsCollection.
        /// </summary>
        void CountFiles(IImmutableList<string> paths,
            Action incrementFileCounter,
            EventWaitHandle runEvent,
            CancellationToken cancellationToken);
    }
}
