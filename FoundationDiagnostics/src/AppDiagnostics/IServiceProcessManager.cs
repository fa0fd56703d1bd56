/*
 * Declares asynchronous stop and start of services, plus a synchronous call that sets delayed
 * start.
 */
using System.Threading.Tasks;

namespace Foundation.Diagnostics.AppDiagnostics;

public interface IServiceProcessManager
{
    ValueTask StopServices();
    ValueTask StartServices();
    void SetDelayedStart();
}
