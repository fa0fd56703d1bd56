/*
 * Extends the quarantine controls with an asynchronous Add that records a file and its threats
 * under a scanner id and threat id.
 */
using Calvotor.Abstractions.Quarantine;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calvotor.Scanner.Quarantine
{
    public interface IQuarantineControlsInternal : IQuarantineControls
    {
        Task<QuarantineItem> Add(Guid scannerId, Guid threatId, Calvotor.Abstractions.AvFileInfo file, IReadOnlyCollection<Calvotor.Abstractions.AvMalwareInfo> threats);
    }
}
