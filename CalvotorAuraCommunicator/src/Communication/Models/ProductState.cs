using System.Runtime.InteropServices;

namespace Calvotor.Aura.Communicator.Communication.Models
{
    /// <summary>
    /// Registration state filled by <c>GetProductRegStatus</c>; each flag is 1 when set.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ProductState
    {
        public int IsLoggedIn;

        public int IsWscRegistered;

        public override string ToString() => $"{nameof(IsLoggedIn)}={IsLoggedIn}, {nameof(IsWscRegistered)}={IsWscRegistered}";
    }
}
