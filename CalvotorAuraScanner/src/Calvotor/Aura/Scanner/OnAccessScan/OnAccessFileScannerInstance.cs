/*
 * Scanner instance for on-access scans: it adds no logic of its own and only reports OnAccess as
 * its scanner type to FileScannerInstanceBase.
 */
using Foundation.Tracking;
using Microsoft.Extensions.Logging;

namespace Calvotor.Aura.Scanner.OnAccessScan
{
    internal class OnAccessFileScannerInstance :
        FileScannerInstanceBase,
        IOnAccessFileScannerInstance
    {
        /// <summary>
        /// All four dependencies are passed to the base constructor unchanged.
        /// </summary>
        public OnAccessFileScannerInstance(
            ILogger<OnAccessFileScannerInstance> logger,
            Communicator.Services.IScanService scanService,
            Abstractions.Quarantine.IQuarantineDispositionProvider dispositionProvider,
            IMetaEventTracker eventTracker)
            : base(
                logger,
                scanService,
                dispositionProvider,
                eventTracker)
        {
        }

        protected override Communicator.Communication.Models.ScannerType ScannerType => Communicator.Communication.Models.ScannerType.OnAccess;
    }
}
