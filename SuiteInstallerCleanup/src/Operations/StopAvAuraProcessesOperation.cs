/*
 * Asks the injected process stopper to stop five processes by name, one after another in the
 * listed order: AuScanner, AULIVEUPDATE, AuActMon, AuDBServer and AuUnpackExe.
 */
using Foundation.Annotations;
using Foundation.SystemInstallation.Process;

namespace Suite.Installer.Cleanup.Operations
{
    internal sealed class StopAvAuraProcessesOperation : OperationBase
    {
        private readonly IProcessStopper _processStopper;

        public StopAvAuraProcessesOperation(IProcessStopper processStopper)
        {
            Check.NotNull(processStopper, nameof(processStopper));

            _processStopper = processStopper;
        }

        protected override void ExecuteCore()
        {
            // To cover another process, add its name to this array; the loop below passes each
            // entry to StopProcess unchanged.
            string[] processNames = { "AuScanner", "AULIVEUPDATE", "AuActMon", "AuDBServer", "AuUnpackExe" };
            foreach (var processName in processNames)
            {
                // Stop all located process
                _processStopper.StopProcess(processName);
            }
        }
    }
}
