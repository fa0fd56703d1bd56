using System;
using System.Globalization;
using System.Threading.Tasks;
using Foundation.Annotations;

namespace Foundation.ExtProc.Hydra
{
    /// <summary>
    /// Starts the Hydra tunnel process.
    /// </summary>
    public interface IHydraLauncher
    {
        /// <summary>The folder the tunnel keeps its state in.</summary>
        string IsolatedStoragePath { get; }

        Task<MelraDorConnectParameters> Launch();
    }

    public abstract class HydraLauncherBase : IHydraLauncher
    {
        protected HydraLauncherBase([NotNull] IHydraLogManager hydraLogManager)
        {
            HydraLogManager = Check.NotNull(hydraLogManager, nameof(hydraLogManager));
        }

        protected IHydraLogManager HydraLogManager { get; }

        /// <summary>
        /// When true, Launch goes on on the caller's context instead of a thread-pool thread.
        /// </summary>
        public bool DisableSwitchToMTA { get; set; }

        public abstract string IsolatedStoragePath { get; }

        public abstract Task<MelraDorConnectParameters> Launch();

        /// <summary>
        /// A name for the event that stops the process, unique to this launch.
        /// </summary>
        protected static string CreateRandomEventName() => "HydraStop-" + Guid.NewGuid().ToString("N");

        /// <summary>
        /// The process's command line: the stop event, the log file and its severity.
        /// </summary>
        protected string BuildArguments(string stopEventName)
        {
            return string.Format(CultureInfo.InvariantCulture, "--stop-event \"{0}\" --log \"{1}\" --severity {2}", stopEventName, HydraLogManager.LogFilePath, HydraLogManager.LogSeverity);
        }
    }

    /// <summary>
    /// Where the tunnel writes its log and how much.
    /// </summary>
    public interface IHydraLogManager
    {
        string LogFilePath { get; }

        string LogSeverity { get; }
    }

    public abstract class HydraLogManagerBase : IHydraLogManager
    {
        protected HydraLogManagerBase([NotNull] Foundation.Sdk.IPathCatalog pathCatalog)
        {
            Check.NotNull(pathCatalog, nameof(pathCatalog));

            LogFilePath = System.IO.Path.Combine(pathCatalog.WriteRootCommonDataPath, "Logs", "hydra.log");
        }

        public string LogFilePath { get; }

        public virtual string LogSeverity => "info";
    }
}
