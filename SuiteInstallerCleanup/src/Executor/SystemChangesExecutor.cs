using System;
using Foundation.Annotations;
using Foundation.SystemInstallation.Executor;
using NLog;

namespace Suite.Installer.Cleanup.Executor
{
    /// <summary>
    /// Decorates the system changes executor: a change runs only while Globals.EnableSystemChanges
    /// is set, and is logged as skipped otherwise.
    /// </summary>
    internal sealed class SystemChangesExecutor : ISystemChangesExecutor
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly ISystemChangesExecutor _decoratee;

        public SystemChangesExecutor(ISystemChangesExecutor decoratee)
        {
            Check.NotNull(decoratee, nameof(decoratee));

            _decoratee = decoratee;
        }

        public void Execute(Action action)
        {
            if (!Globals.EnableSystemChanges)
            {
                Logger.Info("System changes are disabled; change skipped");
                return;
            }

            _decoratee.Execute(action);
        }
    }
}
