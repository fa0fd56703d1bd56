/*
 * Asks the native layer to record a self-protection bypass request, after preparing the check DLL
 * from session properties.
 */
using Calvotor.Sdk.Setup.Actions.Interop;

namespace Calvotor.Sdk.Setup.Actions.SelfProtection;

internal class SelfProtectionManager : ISelfProtectionManager
{
    private readonly ILogger _logger;
    private readonly ICheckDllManager _checkDllManager;

    public SelfProtectionManager(ILogger logger, ICheckDllManager checkDllManager)
    {
        _logger = logger;
        _checkDllManager = checkDllManager;
    }

    public bool RequestProtectionBypass()
    {
        // Prepare must run first because it gives the native code its DLL and settings paths. It
        // runs on every request, not just the first.
        _checkDllManager.Prepare();
        _logger.Log("Requesting self protection bypass ...");
        // A false result from the native call is logged and returned as false. No exception is
        // raised.
        if (!NativeMethods.SetSetting(NativeMethods.SharedSetting.SelfBypassRequestCount))
        {
            _logger.Log("Failed to request self protection bypass");
            return false;
        }

        return true;
    }
}
