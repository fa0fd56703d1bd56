/*
 * Combines the scanner events with an id, a ScannerType and IDisposable cleanup.
 */
using System;

namespace Calvotor.Abstractions.Scanner;

public interface IScanner : IScannerEvents, IDisposable
{
    #region Properties

    Guid Id { get; }

    ScannerType Type { get; }

    #endregion
}
