/*
 * Points the base dynamic library loader at BkCom.dll in the engine installation folder, building
 * the full path once in the constructor and returning it through LibraryPath.
 */
using Calvotor.Aura.Common.Services;
using Foundation.Annotations;
using Foundation.Common.Interop;
using Microsoft.Extensions.Logging;

namespace Calvotor.Aura.Communicator.Communication;

internal class BkComDllLoader : DynamicLibraryLoader, IBkComDllLoader
{
    private readonly string bkComModulePath;

    public BkComDllLoader(ILogger<BkComDllLoader> logger, IEngineInstallationPathProvider engineInstallationPathProvider) : base(logger)
    {
        Check.NotNull(engineInstallationPathProvider);

        // The installation path is read only here, so a later change to it is not reflected in
        // LibraryPath.
        var installationPath = engineInstallationPathProvider.GetInstallationPath();
        this.bkComModulePath = Path.Combine(installationPath, "BkCom.dll");
    }

    protected override string LibraryPath => this.bkComModulePath; 
}
