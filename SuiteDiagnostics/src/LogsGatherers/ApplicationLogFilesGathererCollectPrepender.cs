/*
 * Asks two running application processes to shut down through a named IPC event, then waits two
 * seconds before log gathering goes on. Prepend is the entry point; it runs
 * PrepareApplicationForLogsGathering, which signals each process in turn and then delays.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Ipc;
using Foundation.Diagnostics.LogsGatherers;
using NLog;

namespace Suite.Diagnostics.LogsGatherers
{
    [Export(typeof(IApplicationLogFilesGathererCollectPrepender))]
    internal sealed class ApplicationLogFilesGathererCollectPrepender : IApplicationLogFilesGathererCollectPrepender
    {
        private static readonly ILogger log = LogManager.GetCurrentClassLogger();

        public async Task Prepend(CancellationToken cancellationToken)
        {
            await PrepareApplicationForLogsGathering(cancellationToken).ConfigureAwait(false);
        }

        private static async Task PrepareApplicationForLogsGathering(CancellationToken cancellationToken)
        {
            // Each signal is independent: a failed signal to the first process is only logged, so
            // the second process is still signalled.
            SetShutdownFlag("Velraren Antivirus");
            SetShutdownFlag("Velraren.Antivirus.Background");

            // If the token is cancelled, the delay ends with a TaskCanceledException that
            // propagates out of Prepend.
            await Task.Delay(TimeSpan.FromSeconds(2), cancellationToken).ConfigureAwait(false);
        }

        [SuppressMessage(RuleCategories.DesignRules, "CA1062: Validate arguments of public methods", Justification = "Private call, argument is not null")]
        internal static void SetShutdownFlag(string processName)
        {
            // IpcEvent.Set returning false is treated as non-fatal: it is logged at error level
            // and the method returns normally.
            if (!IpcEvent.Set(processName, IpcEventNames.ShutdownApplication))
            {
                log.Error(CultureInfo.InvariantCulture, "Unable to send an application shutdown event to the '{0}' process.", processName);
            }
        }
    }
}
