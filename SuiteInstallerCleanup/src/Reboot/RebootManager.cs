using Foundation.Annotations;
using Foundation.Common.Power;
using Foundation.SystemInstallation.Executor;

using NLog;

namespace Suite.Installer.Cleanup.Reboot
{
    /// <summary>
    /// Records whether a reboot is required and can perform one; scheduling only sets a flag, it
    /// never reboots.
    /// </summary>
    internal sealed class RebootManager : IRebootScheduler, IRebootRequiredStateProvider, ISystemRebootManager
    {
        #region Static and constant fields

        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Fields

        private readonly ISystemChangesExecutor _systemChangesExecutor;

        #endregion

        #region  Constructors and destructors

        public RebootManager(ISystemChangesExecutor systemChangesExecutor)
        {
            Check.NotNull(systemChangesExecutor, nameof(systemChangesExecutor));

            _systemChangesExecutor = systemChangesExecutor;
        }

        #endregion

        #region IRebootRequiredStateProvider implementation

        /// <summary>
        /// Stays true once set; nothing here clears it.
        /// </summary>
        public bool NeedReboot { get; private set; }

        #endregion

        #region IRebootScheduler implementation

        public void Reboot()
        {
            Logger.Info("Rebooting the system...");
            // The reboot goes through the system changes executor like every other system change.
            _systemChangesExecutor.Execute(() =>
            {
                ShutdownHelper.Reboot(true);
            });
        }

        public void ScheduleReboot()
        {
            NeedReboot = true;
            Logger.Debug("Reboot was scheduled");
        }

        #endregion
    }
}
