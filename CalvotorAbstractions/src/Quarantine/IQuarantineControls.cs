/*
 * Removes or reverts quarantined items, taking any read-only collection of their Guid ids in one
 * call.
 */
using System;
using System.Collections.Generic;

namespace Calvotor.Abstractions.Quarantine;

public interface IQuarantineControls
{
    #region Methods

    void Remove(IReadOnlyCollection<Guid> ids);

    void Revert(IReadOnlyCollection<Guid> ids);

    #endregion
}
