/*
 * Declares the two disposition kinds, moving to quarantine or removing, and a manager keyed by
 * path for reading, adding, removing and updating disposition records, where an update takes both
 * a new and a comparison value.
 */
using System.Collections.Generic;

namespace Calvotor.Scanner.Quarantine;

enum Disposition
{
    MoveToQuarantine,
    Remove,
}

interface IQuarantineDispositionManager
{
    IReadOnlyDictionary<string, QuarantineItemDispositionInfo> Dispositions { get; }
    bool TryGetDisposition(string path, out QuarantineItemDispositionInfo dispositionInfo);
    void AddDisposition(string path, QuarantineItemDispositionInfo dispositionInfo);
    void RemoveDisposition(string path);
    void UpdateDisposition(string path, QuarantineItemDispositionInfo newValue, QuarantineItemDispositionInfo comparisonValue);
}
