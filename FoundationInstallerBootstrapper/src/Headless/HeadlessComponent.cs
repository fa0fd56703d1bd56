/*
 * Registers the headless services: the UI-less application, command-driven install sequence
 * requests, and the reboot and progress services as container-scope services.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk;

namespace Foundation.Installer.Bootstrapper.Headless
{
  internal sealed class HeadlessComponent : ICompositionComponent
  {
    public void Register([NotNull] ICompositionRegistrar registrar)
    {
      Check.NotNull(registrar, nameof(registrar));

      registrar.RegisterSingleton<IApplication, HeadlessApplication>();
      registrar.RegisterSingleton<IInstallSequenceRequests, HeadlessInstallSequenceRequests>();
      registrar.AppendContainerScopeService<HeadlessRebootService>();
      registrar.AppendContainerScopeService<HeadlessProgressService>();
    }
  }
}
