/*
 * Holds two string key constants, each equal to its own member name.
 */
namespace Suite.Service.Vpn
{
    public static class SuiteValueProvider
    {
        public const string SecureWirelessConnections = "SecureWirelessConnections";
        public const string WasConnectedManual = "WasConnectedManual";
    }
}
