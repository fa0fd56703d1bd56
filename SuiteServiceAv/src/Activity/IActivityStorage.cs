using Foundation.FileSystem.Storage;
using Suite.Common.Av.Activity;

namespace Suite.Service.Av.Activity
{
    /// <summary>
    /// The file the activity history is kept in.
    /// </summary>
    internal interface IActivityStorage : IStorage<ActivityItem>
    {
    }
}
