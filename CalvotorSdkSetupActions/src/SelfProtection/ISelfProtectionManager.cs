namespace Calvotor.Sdk.Setup.Actions.SelfProtection;

/// <summary>
/// Asks self-protection to let the installer's next changes through.
/// </summary>
public interface ISelfProtectionManager
{
    bool RequestProtectionBypass();
}
