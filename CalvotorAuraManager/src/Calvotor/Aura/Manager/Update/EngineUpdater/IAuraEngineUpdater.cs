using System.Threading;
using System.Threading.Tasks;
using Calvotor.Aura.Communicator.Models;
using Foundation.Common;

namespace Calvotor.Aura.Manager.Update.EngineUpdater
{
	internal interface IAuraEngineUpdater
	{
		/// <summary>
		/// Raised with the kind of merge the update needs, so subscribers can react before the
		/// merge runs.
		/// </summary>
		event ValueEventHandler<UpdateMergeType> MergeRequested;

		/// <summary>
		/// The result reports success as a bool, so callers must check it rather than rely on an
		/// exception for a failed update.
		/// </summary>
		Task<bool> UpdateAsync(CancellationToken token);
	}
}
