/*
 * Exposes an observable read-only collection of activity items and an asynchronous clear-all that
 * returns a boolean success result.
 */
using System.Threading.Tasks;
using Foundation.Bcl;
using Foundation.Common;
using Foundation.Common.Collections;
using Microsoft.Extensions.Logging.Abstractions;
using Suite.Common.Av.Activity;
using Suite.Common.Av.Communication;

namespace Suite.Client.Av
{
    public interface IActivity
    {
        IObservableReadOnlyCollection<ActivityItem> Items { get; }

        Task<bool> ClearAllAsync();
    }
}
