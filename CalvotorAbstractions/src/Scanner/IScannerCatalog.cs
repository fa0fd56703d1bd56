/*
 * Looks up a scanner by Guid, returning a bool and the scanner through an out parameter.
 */
using System;

namespace Calvotor.Abstractions.Scanner;

public interface IScannerCatalog
{
    #region Methods

    bool TryGetScanner(Guid id, out IScanner scanner);

    #endregion
}
