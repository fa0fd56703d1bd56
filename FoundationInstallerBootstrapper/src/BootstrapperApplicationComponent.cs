/*
 * Registers the bootstrapper application and its engine as ready-made instances in the composition
 * registrar, so other services can take either one as a constructor dependency.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Installer.Bootstrapper.Services;
using JetBrains.Annotations;
using BootstrapperApplication = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.BootstrapperApplication;
using Engine = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Engine;
using ILogger = Foundation.Installer.Common.Logging.ILogger;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;

namespace Foundation.Installer.Bootstrapper;

internal sealed class BootstrapperApplicationComponent : ICompositionComponent
{
    private readonly BootstrapperApplication _bootstrapper;

    public BootstrapperApplicationComponent([NotNull] BootstrapperApplication bootstrapper)
    {
        Check.NotNull(bootstrapper, nameof(bootstrapper));
        this._bootstrapper = bootstrapper;
    }

    public void Register(ICompositionRegistrar registrar)
    {
        Check.NotNull(registrar, nameof(registrar));
        registrar.RegisterInstance(this._bootstrapper);
        // Reads the Engine property once, at registration time, and registers that object.
        registrar.RegisterInstance(this._bootstrapper.Engine);
    }
}
