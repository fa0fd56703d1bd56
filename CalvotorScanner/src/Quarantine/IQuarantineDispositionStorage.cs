/*
 * Declares loading and saving of the whole path-to-disposition map as one dictionary.
 */
using System.Collections.Generic;

namespace Calvotor.Scanner.Quarantine;

interface IQuarantineDispositionStorage
{
    IReadOnlyDictionary<string, QuarantineItemDispositionInfo> Load();
    void Save(IReadOnlyDictionary<string, QuarantineItemDispositionInfo> items);
}
