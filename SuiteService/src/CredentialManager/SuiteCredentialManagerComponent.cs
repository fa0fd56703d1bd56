/*
 * Registers SuiteCredentialManager as a singleton under both the public ISuiteCredentialManager
 * and the internal ISuiteCredentialManagerInternal interface, refusing any override.
 */
using Foundation.Composition;

namespace Suite.Service.CredentialManager;

public class SuiteCredentialManagerComponent : ICompositionComponent
{
    public void Register(ICompositionRegistrar registrar)
    {
        registrar.RegisterSingleton<ISuiteCredentialManager, ISuiteCredentialManagerInternal, SuiteCredentialManager>(canOverrideRegistration: false);
    }
}
