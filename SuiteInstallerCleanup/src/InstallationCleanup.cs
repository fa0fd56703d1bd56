/*
 * Runs every registered cleanup operation in the order the collection yields it, and publishes a
 * status message before each one. An exception from one operation is passed to ExceptionPolicy and
 * does not stop the operations after it. After the loop it logs whether a reboot is needed, as
 * reported by the reboot state provider.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Foundation.Annotations;
using Foundation.Common.Diagnostics;
using NLog;
using Suite.Installer.Cleanup.Operations;
using Suite.Installer.Cleanup.Reboot;

namespace Suite.Installer.Cleanup
{
    internal class InstallationCleanup : IInstallationCleanup
    {
        private readonly IEnumerable<IOperation> _operations;
        private readonly IOperationStateSetter _operationStateSetter;
        private readonly IRebootRequiredStateProvider _rebootRequiredStateProvider;

        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        public InstallationCleanup(IEnumerable<IOperation> operations,
            IOperationStateSetter operationStateSetter,
            IRebootRequiredStateProvider rebootRequiredStateProvider)
        {
            Check.NotNull(operations, nameof(operations));
            Check.NotNull(operationStateSetter, nameof(operationStateSetter));
            Check.NotNull(rebootRequiredStateProvider, nameof(rebootRequiredStateProvider));

            _operations = operations;
            _operationStateSetter = operationStateSetter;
            _rebootRequiredStateProvider = rebootRequiredStateProvider;
        }
        public void CleanupInstallation()
        {
            foreach (IOperation operation in _operations)
            {
                // The status is set before Execute, so after a failure it still names the
                // operation that failed.
                _operationStateSetter.SetState($"Executing operation {operation.OperationName} ...");
                // The catch sits inside the loop, so a failing operation does not skip the ones
                // after it.
                try
                {
                    operation.Execute();
                }
                catch (Exception exception)
                {
                    ExceptionPolicy.ReportException(exception);
                }
            }

            // NeedReboot is read only after all operations have run, so it includes anything they
            // changed.
            Logger.Info(CultureInfo.InvariantCulture, "Cleanup completed. Reboot required: {0}", _rebootRequiredStateProvider.NeedReboot);
        }
    }
}
