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
		/// The result tells whether an update was downloaded; a failed update gives false, not an
		/// exception, so callers must check it.
		/// </summary>
		Task<bool> UpdateAsync(CancellationToken token);
	}
}
