/*
 * Declares one parameterless, synchronous Run method for installer cleanup work.
 */
namespace Suite.Diagnostics.Services;

public interface IInstallerCleanupRunner
{
    void Run();
}
