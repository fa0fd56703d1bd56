/*
 * Declares an asynchronous Add like the internal quarantine controls' one, but also taking a
 * source string, and returning the new QuarantineItem.
 */
using Calvotor.Abstractions;
using Calvotor.Abstractions.Quarantine;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calvotor.Scanner.Quarantine
{
    public interface IQuarantineMigrationControls
    {
        Task<QuarantineItem> Add(Guid scannerId, Guid threatId, AvFileInfo file, IReadOnlyCollection<AvMalwareInfo> threats, string source);
    }
}
