/*
 * Sets, clears and toggles self-protection lists of paths, registry keys, process paths and IDs.
 * Each setter takes an array with a separate count and returns a success flag.
 */
namespace Calvotor.Aura.Communicator.Services
{
    public interface ISelfProtectionService
    {
        bool SetProtectPaths(string[] paths, int pathsCount);
        bool SetProtectRegistries(string[] paths, int pathsCount);
        bool SetProtectProcessIDs(uint[] arrPID, int count);
        bool SetTrustedDirPaths(string[] paths, int pathsCount);
        bool SetProtectProcessPaths(string[] paths, int pathsCount);
        bool EnableSelfProtection();
        bool DisableSelfProtection();
        bool SetTrustedProcessPaths(string[] trustedProcesses, int length);
        bool ClearProtectedList();
        bool ClearProtectedRegistryList();
        bool ClearProtectedProcessList();
        bool ClearTrustedProcessPaths();
    }
}
