/*
 * Creates an IScanner of the given ScannerType, tied to an IScannerEventsSource.
 */
namespace Calvotor.Abstractions.Scanner;

public interface IScannerFactory
{
    #region Methods

    IScanner CreateScan(ScannerType type, IScannerEventsSource eventsSource);

    #endregion
}
