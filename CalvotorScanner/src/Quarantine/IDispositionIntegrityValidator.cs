/*
 * Declares a check of a path's stored disposition against the known quarantine items, returning
 * Success or one of three error codes.
 */
using System;
using System.Collections.Generic;
using Calvotor.Abstractions.Quarantine;

namespace Calvotor.Scanner.Quarantine;

enum DispositionValidateResult
{
    Success,
    ErrorQuarantineItemNotFound,
    ErrorNoFileQuarantineConsistent,
    ErrorNoFileQuarantineCorrupted,
}

interface IDispositionIntegrityValidator
{
    DispositionValidateResult ValidateDisposition(string path, QuarantineItemDispositionInfo dispositionInfo, IReadOnlyDictionary<Guid, QuarantineItem> quarantineItems);
}
