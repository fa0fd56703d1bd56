/*
 * Starts, pauses, resumes and cancels an on-demand scan asynchronously; StartAsync takes an
 * immutable list of paths.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;

namespace Calvotor.Abstractions.OnDemandScan;

public interface IOnDemandScanControls
{
    #region Methods

    Task CancelAsync();

    Task PauseAsync();

    Task ResumeAsync();

    Task StartAsync(IImmutableList<string> paths);

    #endregion
}
