/*
 * Logs a message, then hands the CheckDllPath and CurrentSettingsPath session properties to a
 * native preparation call.
 */
using Calvotor.Sdk.Setup.Actions.Interop;

namespace Calvotor.Sdk.Setup.Actions;

internal class CheckDllManager : ICheckDllManager
{
    private readonly ILogger _logger;
    private readonly IPropertiesResolver _propertiesResolver;

    public CheckDllManager(ILogger logger, IPropertiesResolver propertiesResolver)
    {
        _logger = logger;
        _propertiesResolver = propertiesResolver;
    }
    public void Prepare()
    {
        _logger.Log("Preparing AuCheckDll ...");
        // Both properties are read when Prepare runs, so they must already be set on the session.
        // SelfProtectionManager calls Prepare before every bypass request.
        NativeMethods.PrepareAuCheckDll(
            _propertiesResolver["CheckDllPath"], 
            _propertiesResolver["CurrentSettingsPath"]);
    }
}
