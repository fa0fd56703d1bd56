using Calvotor.Aura.Communicator.Communication.Models;

namespace Calvotor.Aura.Scanner
{
    /// <summary>
    /// A file to scan and the kind of access it is scanned for; equal items are one scan to the
    /// on-access moderator.
    /// </summary>
    internal record FileScanItem(string FilePath, ScannerCallType ScannerCallType);
}
