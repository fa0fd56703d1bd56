namespace Calvotor.Aura.Communicator.Communication.Models
{
    /// <summary>
    /// The kind of file the engine found, as a native integer; sent on to the online scan.
    /// </summary>
    public enum ScanFileType : int
    {
        Unknown,
        PE,
        NonPE
    }
}
