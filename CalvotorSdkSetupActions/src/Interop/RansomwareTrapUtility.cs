/*
 * Thin wrapper that passes the trap source path to the native CreateRansomBackup call and returns
 * its result.
 */
namespace Calvotor.Sdk.Setup.Actions.Interop
{
    public static class RansomwareTrapUtility
    {
        public static bool CreateRansomTrap(string trapsSource)
        {
            return NativeMethods.CreateRansomBackup(trapsSource);
        }
    }
}
