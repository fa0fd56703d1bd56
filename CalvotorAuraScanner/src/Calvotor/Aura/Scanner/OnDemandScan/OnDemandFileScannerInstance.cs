using Calvotor.Aura.Communicator.Communication.Models;
using Calvotor.Aura.Communicator.Services;
using Calvotor.Abstractions.Quarantine;
using Foundation.Tracking;

using Microsoft.Extensions.Logging;

namespace Calvotor.Aura.Scanner.OnDemandScan
{
	/// <summary>
	///     Represents an On-Demand file scanner instance.
	/// </summary>
	internal class OnDemandFileScannerInstance : FileScannerInstanceBase, IOnDemandFileScannerInstance
	{
		/// <inheritdoc />
		public OnDemandFileScannerInstance(ILogger<OnDemandFileScannerInstance> logger, IScanService scanService, IQuarantineDispositionProvider dispositionProvider, IMetaEventTracker eventTracker)
			: base(logger, scanService, dispositionProvider, eventTracker)
		{
		}

		/// <inheritdoc />
		protected override ScannerType ScannerType => ScannerType.OnDemand;
	}
}
