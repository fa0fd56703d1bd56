/*
 * Gives the Heap event store its own file. Logging and file handling come from the shared
 * record-storage base, and this type supplies only the location. FilePath forwards to the path
 * provider on each read rather than caching the path.
 */
using Foundation.Tracking.Abstraction;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using Microsoft.Extensions.Logging;
using Foundation.Tracking.Heap.Abstraction;
using System.IO.Abstractions;
using Foundation.Annotations;

#nullable enable
namespace App.Common.Sdk.Tracking.Heap
{
/// <summary>
///     This Event Record Storage will contain events that are explicitly tracked to the "Heap" destination.
/// </summary>
internal class HeapEventRecordStorage : EventRecordStorageBase, IHeapEventRecordStorage
{
    private readonly IHeapEventRecordStoragePathProvider _pathProvider;

    public HeapEventRecordStorage(
        [NotNull] ILogger<HeapEventRecordStorage> logger,
        [NotNull] IFileSystem fileSystem,
        [NotNull] IHeapEventRecordStoragePathProvider pathProvider) : base(logger, fileSystem)
    {
        pathProvider.CheckNotNull(nameof(pathProvider));
        this._pathProvider = pathProvider;
    }

    protected override string FilePath => this._pathProvider.FilePath;
}
}
