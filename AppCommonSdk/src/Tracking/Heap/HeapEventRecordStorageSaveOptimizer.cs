using Foundation.Tracking.Abstraction;
using JetBrains.Annotations;
using Foundation.Tracking.Heap.Abstraction;

#nullable enable
namespace App.Common.Sdk.Tracking.Heap
{
/// <summary>
///     This Event Record Storage will contain events that are explicitly tracked to the "Heap" destination.
/// </summary>
internal class HeapEventRecordStorageSaveOptimizer : EventRecordStorageSaveOptimizerBase, IHeapEventRecordStorage
{
	/// <summary>
	/// All behaviour comes from the base class, which wraps the given storage and forwards to it.
	/// </summary>
	public HeapEventRecordStorageSaveOptimizer([NotNull] IHeapEventRecordStorage decoratee)
		: base(decoratee)
	{
	}
}
}
