/*
 * Exposes the whitelist as an observable read-only collection with asynchronous add, remove and
 * remove-all calls, each returning success.
 */
using System.Threading.Tasks;
using Foundation.Common.Collections;
using Suite.Common.Av.Communication;

namespace Suite.Client.Av
{
    public interface IWhitelist
    {
        IObservableReadOnlyCollection<WhitelistElement> Items { get; }

        Task<bool> AddAsync(WhitelistElement element);

        Task<bool> RemoveAsync(WhitelistElement element);

        Task<bool> RemoveAllAsync();
    }
}
