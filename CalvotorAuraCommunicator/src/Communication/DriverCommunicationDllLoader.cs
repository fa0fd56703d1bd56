using Calvotor.Aura.Common.Services;
using Foundation.Annotations;
using Foundation.Common.Interop;
using Microsoft.Extensions.Logging;

namespace Calvotor.Aura.Communicator.Communication;

internal class DriverCommunicationDllLoader : DynamicLibraryLoader, IDriverCommunicationDllLoader
{
    private readonly string driverCommunicationModulePath;

    public DriverCommunicationDllLoader(ILogger<DriverCommunicationDllLoader> logger, IEngineInstallationPathProvider engineInstallationPathProvider) : base(logger)
    {
        Check.NotNull(engineInstallationPathProvider);

        // The path is resolved once here, so a later change of installation path needs a new
        // loader instance to take effect.
        this.driverCommunicationModulePath = Path.Combine(engineInstallationPathProvider.GetInstallationPath(), ExternDll.DriverCommunication);
    }

    protected override string LibraryPath => this.driverCommunicationModulePath;
}
