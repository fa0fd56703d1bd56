namespace Calvotor.Abstractions.Scanner;

/// <summary>
/// Selects which kind of scanner the factory creates.
/// </summary>
public enum ScannerType
{
    OnDemand,

    OnAccess,

    // The engine's on-access scanner (a mirror of the driver's accesses), named RealTime by the
    // service, and the proactive protection scanner.
    OnAccessMirror,

    ProactiveProtection,

    RealTime = OnAccessMirror
}
