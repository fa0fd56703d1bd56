/*
 * Exposes self-protection configuration by forwarding every call to the injected communication
 * service and returning its boolean result unchanged. Path and registry lists are first converted
 * with ConfigEntries.ConvertToConfigEntries, while process IDs go through as the raw array; each
 * count argument is forwarded as given alongside the converted entries.
 */
using Calvotor.Aura.Communicator.Communication;

namespace Calvotor.Aura.Communicator.Services
{
    internal class SelfProtectionService : ISelfProtectionService
    {
        /// <summary>
        /// The only collaborator, set once in the constructor; every method delegates its whole
        /// result to it.
        /// </summary>
        private readonly ICommunicationService _communicationService;

        public SelfProtectionService(ICommunicationService communicationService)
        {
            _communicationService = communicationService;
        }

        /// <summary>
        /// The count travels separately from the array and is not compared with paths.Length here,
        /// so the caller must keep the two consistent.
        /// </summary>
        public bool SetProtectPaths(string[] paths, int pathsCount)
        {
            return _communicationService.SetProtectPaths(ConfigEntries.ConvertToConfigEntries(paths), pathsCount);
        }

        public bool SetProtectProcessPaths(string[] paths, int pathsCount)
        {
            return _communicationService.SetProtectProcessPaths(ConfigEntries.ConvertToConfigEntries(paths), pathsCount);
        }

        /// <summary>
        /// Unlike the path setters, the IDs are passed with no conversion step.
        /// </summary>
        public bool SetProtectProcessIDs(uint[] arrPID, int count)
        {
            return _communicationService.SetProtectProcessIDs(arrPID, count);
        }

        public bool SetTrustedDirPaths(string[] paths, int pathsCount)
        {
            return _communicationService.SetTrustedDirPaths(ConfigEntries.ConvertToConfigEntries(paths), pathsCount);
        }

        public bool EnableSelfProtection()
        {
            return _communicationService.EnableSelfProtection();
        }

        public bool DisableSelfProtection()
        {
            return _communicationService.DisableSelfProtection();
        }

        /// <summary>
        /// Registry paths use the same conversion as file paths before being forwarded.
        /// </summary>
        public bool SetProtectRegistries(string[] paths, int pathsCount)
        {
            return _communicationService.SetProtectRegistries(ConfigEntries.ConvertToConfigEntries(paths), pathsCount);
        }

        public bool SetTrustedProcessPaths(string[] paths, int pathsCount)
        {
            return _communicationService.SetTrustedProcessPaths(ConfigEntries.ConvertToConfigEntries(paths), pathsCount);
        }

        public bool ClearProtectedList()
        {
            return _communicationService.ClearProtectedList();
        }

        public bool ClearProtectedRegistryList()
        {
            return _communicationService.ClearProtectedRegistryList();
        }

        public bool ClearProtectedProcessList()
        {
            return _communicationService.ClearProtectedProcessList();
        }

        public bool ClearTrustedProcessPaths()
        {
            return _communicationService.ClearTrustedProcessPaths();
        }
    }
}
