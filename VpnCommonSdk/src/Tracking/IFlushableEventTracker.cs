/*
 * Extends the event tracker contract with an asynchronous flush that callers can await.
 */
using System.Threading.Tasks;
using Foundation.Tracking;

namespace Vpn.Common.Sdk.Tracking;

internal interface IFlushableEventTracker : IEventTracker
{
    Task Flush();
}
