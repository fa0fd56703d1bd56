using System.Runtime.InteropServices;

namespace Foundation.ExtProc.Hydra.ComTypes
{
    /// <summary>
    /// The coclass interface of MelraDorClass: the tunnel manager as created with new.
    /// </summary>
    [ComImport]
    [Guid("E48DD85C-ED88-4958-B1F7-812A8F4121E6")]
    [CoClass(typeof(MelraDorClass))]
    public interface MelraDor : ITunnelManager
    {
    }
}
