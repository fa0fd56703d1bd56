using Calvotor.Aura.Communicator.Communication.Models;
using Calvotor.Aura.Communicator.Models;
using System;
using System.Threading;

namespace Calvotor.Aura.Communicator.Services
{
    /// <summary>
    /// Managed entry point over the native scan and ransomware checks.
    /// </summary>
    public interface IScanService
    {
        /// <summary>
        /// Calls the corresponding native dll function to scan the given file.
        /// </summary>
        /// <param name="path">File path to be scanned.</param>
        /// <param name="scannerType">OnDemand or OnAccess</param>
        /// <param name="scannerCallType">Normal or Execute.</param>
        /// <param name="onDetect">Scan detect event handler</param>
        /// <param name="cancellationToken">File scanning cancellation token</param>
        /// <returns></returns>
        ScanFileResult ScanFile(string path, ScannerType scannerType, ScannerCallType scannerCallType, Action<ScanDetect> onDetect, CancellationToken cancellationToken);

        /// <summary>
        /// Calls the corresponding native dll function to scan the given process for ransomware.
        /// </summary>
        /// <param name="processPath">File creation process.</param>
        /// <param name="filePath">File to be scanned for ransomware.</param>
        /// <param name="scanDetect">Scan detect object which found while ransomware scanning.</param>
        /// <returns></returns>
        RansomwareDetectionType ScanProcessForRansomware(string processPath, string filePath, out ScanDetect scanDetect);
    }

    /// <summary>
    /// Pause and Resume are kept internal so that only this assembly can halt scanning.
    /// </summary>
    internal interface IScanServiceControls
    {
        void Pause();

        void Resume();
    }

    internal interface IScanServiceSettings
    {
        /// <summary>
        /// Sets how long a pause attempt may take before it gives up.
        /// </summary>
        TimeSpan PauseAttemptDuration { get; }
    }
}
