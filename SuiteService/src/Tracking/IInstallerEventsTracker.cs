/*
 * Exposes a single asynchronous operation that tracks installer events.
 */
using System.Threading.Tasks;

namespace Suite.Service.Tracking
{
    public interface IInstallerEventsTracker
    {
        Task TrackInstallerEvents();
    }
}
