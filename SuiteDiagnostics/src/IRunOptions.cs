/*
 * Exposes a single read-only flag selecting full mode for a run.
 */
namespace Suite.Diagnostics
{
    public interface IRunOptions
    {
        bool FullMode { get; }
    }
}
