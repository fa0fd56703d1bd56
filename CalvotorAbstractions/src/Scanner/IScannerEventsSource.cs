namespace Calvotor.Abstractions.Scanner;

/// <summary>
/// What a scan engine gives a scanner it creates through <see cref="IScannerFactory"/>: the
/// events that scanner relays.
/// </summary>
public interface IScannerEventsSource : IScannerEvents
{
}
