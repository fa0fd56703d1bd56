/*
 * Checks whether a recorded disposition for a path still agrees with the file system and with the
 * known quarantine items. When the file exists, the result depends only on the item id; when it
 * does not, the kind of disposition picks the result.
 */
using System;
using System.Collections.Generic;
using Calvotor.Abstractions.Quarantine;
using Foundation.Annotations;

namespace Calvotor.Scanner.Quarantine
{
    internal class DispositionIntegrityValidator : IDispositionIntegrityValidator
    {
        private readonly System.IO.Abstractions.IFileSystem _fileSystem;

        public DispositionIntegrityValidator(System.IO.Abstractions.IFileSystem fileSystem)
        {
            Check.NotNull(fileSystem, nameof(fileSystem));
            this._fileSystem = fileSystem;
        }

        public DispositionValidateResult ValidateDisposition(
            string path,
            QuarantineItemDispositionInfo dispositionInfo,
            IReadOnlyDictionary<Guid, QuarantineItem> quarantineItems)
        {
            if (_fileSystem.File.Exists(path))
            {
                // If the file is present, the result is success only when the disposition's item
                // id is a key in quarantineItems. The disposition kind is not looked at in this
                // case.
                if (quarantineItems.ContainsKey(dispositionInfo.QuarantineItemId))
                {
                    return DispositionValidateResult.Success;
                }

                return DispositionValidateResult.ErrorQuarantineItemNotFound;
            }

            // If there is no file, MoveToQuarantine maps to the corrupted result and Remove maps
            // to the consistent result. Any other disposition value throws
            // ArgumentOutOfRangeException.
            switch (dispositionInfo.Disposition)
            {
                case Disposition.MoveToQuarantine:
                    return DispositionValidateResult.ErrorNoFileQuarantineCorrupted;

                case Disposition.Remove:
                    return DispositionValidateResult.ErrorNoFileQuarantineConsistent;

                default:
                    throw new System.ArgumentOutOfRangeException(nameof(dispositionInfo));
            }
        }
    }
}
