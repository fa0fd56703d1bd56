/*
 * Merges a downloaded update of the given kind: database, patch, or both.
 */
using Calvotor.Aura.Communicator.Models;

namespace Calvotor.Aura.Communicator.Services
{
    public interface IUpdateMergeService
    {
        void MergeUpdate(UpdateMergeType mergeType);
    }
}
