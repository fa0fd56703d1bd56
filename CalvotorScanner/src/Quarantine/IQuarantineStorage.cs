/*
 * Declares loading and saving of all quarantine items as one immutable dictionary keyed by Guid.
 */
using Calvotor.Abstractions.Quarantine;
using System;
using System.Collections.Immutable;

namespace Calvotor.Scanner.Quarantine
{
    interface IQuarantineStorage
    {
        IImmutableDictionary<Guid, QuarantineItem> Load();
        void Save(IImmutableDictionary<Guid, QuarantineItem> items);
    }
}
