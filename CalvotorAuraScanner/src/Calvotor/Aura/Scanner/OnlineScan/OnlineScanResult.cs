/*
 * Immutable value pairing an online scan's operation outcome with its threat name; both are set
 * once in the constructor and cannot change afterwards.
 */
namespace Calvotor.Aura.Scanner.OnlineScan
{
	internal readonly struct OnlineScanResult
	{
		public OnlineScanResult(OnlineScanOperationResult operationResult, string threatName)
		{
			this.OperationResult = operationResult;
			this.ThreatName = threatName;
		}

		/// <summary>
		///     Operation result.
		/// </summary>
		public OnlineScanOperationResult OperationResult { get; }

		/// <summary>
		///     Threat name.
		/// </summary>
		public string ThreatName { get; }
	}
}
