/*
 * Manages quarantined items: an observable list with its update time, a busy flag for pending
 * remove or ignore work, and async remove or ignore calls for one, several or all items that
 * return success.
 */
using System.Threading.Tasks;
using Foundation.Common.Collections;
using Suite.Common.Av.Communication;

namespace Suite.Client.Av
{
    public interface IQuarantine
    {
        IObservableReadOnlyCollection<IQuarantinedItem> Items { get; }

        System.DateTimeOffset UpdatedDate { get; }

        bool IsRemovingOrIgnoring { get; }

        Task<bool> RemoveAsync(params IQuarantinedItem[] items);

        Task<bool> RemoveAsync(IQuarantinedItem item);

        Task<bool> IgnoreAsync(params IQuarantinedItem[] items);

        Task<bool> IgnoreAsync(IQuarantinedItem item);

        /// <summary>
        /// Unlike the other calls, returns an error string beside the success flag.
        /// </summary>
        Task<(bool isSuccess, string error)> IgnoreAndReportAsync(IQuarantinedItem item, string userNote);

        Task<bool> RemoveAllAsync();

        Task<bool> IgnoreAllAsync();
    }
}
