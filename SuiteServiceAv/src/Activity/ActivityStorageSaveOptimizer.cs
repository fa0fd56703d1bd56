/*
 * Wraps another IActivityStorage in StorageSaveOptimizerBase; all of its behaviour comes from that
 * base class.
 */
using Foundation.FileSystem.Storage;
using Suite.Common.Av.Activity;

namespace Suite.Service.Av.Activity
{
    internal class ActivityStorageSaveOptimizer : StorageSaveOptimizerBase<ActivityItem>, IActivityStorage
    {
        public ActivityStorageSaveOptimizer(IActivityStorage decoratee)
            : base(decoratee)
        {
        }
    }
}
