/*
 * Native library file names for DllImport attributes, resolved by the runtime's normal DLL search
 * when first called.
 */
namespace Calvotor.Aura.Communicator.Communication
{
    public static class ExternDll
    {
        public const string BkComDll = "AuBKComDll.dll";

        public const string LiveUpdateDll = "AuLiveUpdateDLL.dll";

        public const string DriverCommunication = "Calvotor.Sdk.OnAccess.DriverCommunication.dll";
    }
}
