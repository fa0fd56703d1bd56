using Foundation.Tracking.Heap;
using JetBrains.Annotations;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Tracking.Heap.Abstraction;

#nullable enable
namespace App.Common.Sdk.Tracking.Heap
{
public sealed class HeapTrackingComponent : HeapTrackingComponentBase
{
    public override void Register(ICompositionRegistrar registrar)
    {
        registrar.CheckNotNull(nameof(registrar));
        base.Register(registrar);

        // The plain file storage is registered first so the decorator below has an instance to
        // wrap.
        registrar.RegisterSingleton<IHeapEventRecordStorage, HeapEventRecordStorage>();
        // The decorator is registered last, so it stands in front and consumers of the storage
        // interface receive the decorated one.
        registrar.RegisterSingletonDecorator
            <IHeapEventRecordStorage, HeapEventRecordStorageSaveOptimizer>();

        registrar.RegisterSingleton<IHeapUserIdProvider, HeapUserIdProvider>();
    }
}
}
