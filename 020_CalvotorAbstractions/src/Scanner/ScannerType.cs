namespace Calvotor.Abstractions.Scanner;

/// <summary>
/// Selects which kind of scanner the factory creates.
/// </summary>
public enum ScannerType
{
    OnDemand,

    OnAccess
}
