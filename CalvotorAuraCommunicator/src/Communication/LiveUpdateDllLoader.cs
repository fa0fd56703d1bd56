using Calvotor.Aura.Common.Services;
using Foundation.Annotations;
using Foundation.Common.Interop;
using Microsoft.Extensions.Logging;

namespace Calvotor.Aura.Communicator.Communication;

internal class LiveUpdateDllLoader : DynamicLibraryLoader, ILiveUpdateDllLoader
{
    private readonly string liveUpdateModulePath;

    public LiveUpdateDllLoader(ILogger<LiveUpdateDllLoader> logger, IEngineInstallationPathProvider engineInstallationPathProvider) : base(logger)
    {
        Check.NotNull(engineInstallationPathProvider);

        // The path is read once at construction, so this loader keeps the same path for its whole
        // lifetime.
        this.liveUpdateModulePath = Path.Combine(engineInstallationPathProvider.GetInstallationPath(), ExternDll.LiveUpdateDll);
    }

    protected override string LibraryPath => this.liveUpdateModulePath;
}
