/*
 * Asynchronously tries to open a single-instance scope for the given instance id.
 */
using System.Threading.Tasks;

namespace Foundation.Sdk.SingleInstance
{
    public interface ISingleInstanceGuard
    {
        Task<ISingleInstanceScope> TryOpenSingleInstanceScopeAsync(string instanceId);
    }
}
