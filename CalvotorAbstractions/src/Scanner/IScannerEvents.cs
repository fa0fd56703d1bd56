/*
 * Raises ThreatDetected with ThreatDetectedEventArgs; IScanner inherits it, so every scanner
 * exposes this event.
 */
using System;

namespace Calvotor.Abstractions.Scanner;

public interface IScannerEvents
{
    #region Events

    event EventHandler<ThreatDetectedEventArgs> ThreatDetected;

    #endregion
}
