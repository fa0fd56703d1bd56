/*
 * Decorates another platform event record storage, given as decoratee, and inherits all of its
 * behaviour from EventRecordStorageSaveOptimizerBase.
 */
using Foundation.Tracking.AuraPlatform.Abstraction;
using Foundation.Tracking.Abstraction;

namespace Suite.Common.AuraPlatform.Events
{
    internal class PlatformEventRecordStorageSaveOptimizer : EventRecordStorageSaveOptimizerBase, IPlatformEventRecordStorage
    {
        public PlatformEventRecordStorageSaveOptimizer(IPlatformEventRecordStorage decoratee) : base(decoratee)
        {
        }
    }
}
