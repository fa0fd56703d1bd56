using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk.Composition;
using Suite.Client.Av.Internal;
using Suite.Client.Av.StartupCommands;

namespace Suite.Client.Av
{
    /// <summary>
    /// Registers the client's antivirus services: each mirrors one part of the service's antivirus
    /// state through its callbacks and sends the user's requests as commands. Found by the
    /// presentation module's scan for its part name.
    /// </summary>
    [ExtensionModule("Suite.Client.Presentation")]
    public sealed class AvClientComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            // One ScanControls serves both the requests and the scan events, so a scan started
            // here and the events it raises come through the same subscription.
            registrar.RegisterSingleton<IScanControls, IScanEvents, ScanControls>();
            registrar.RegisterSingleton<ICurrentScanInfoService, CurrentScanInfoService>();
            registrar.RegisterSingleton<ICurrentScanData, CurrentScanData>();
            registrar.RegisterSingleton<ICurrentScansAggregatedInfo, CurrentScansAggregatedInfo>();
            registrar.RegisterSingleton<IAntivirusStatusInfo, AntivirusStatusInfo>();
            registrar.RegisterSingleton<IAntivirusInfo, AntivirusInfo>();
            registrar.RegisterSingleton<IAntivirusUpdateInfo, AntivirusUpdateInfo>();
            registrar.RegisterSingleton<ISignaturesUpdateService, SignaturesUpdateService>();
            registrar.RegisterSingleton<IMachineProtectionState, MachineProtectionState>();
            registrar.RegisterSingleton<IOnAccessScanManager, OnAccessScanManager>();
            registrar.RegisterSingleton<IQuarantine, Quarantine>();
            registrar.RegisterSingleton<IWhitelist, Whitelist>();
            registrar.RegisterSingleton<IActivity, Activity>();
            registrar.RegisterSingleton<IRansomwareEvents, Ransomware>();
            registrar.RegisterSingleton<IScanHistorian, ScanHistorian>();
            registrar.RegisterSingleton<IScanScheduler, ScanScheduler>();
            registrar.RegisterSingleton<IScanSettings, ScanSettings>();
            registrar.RegisterSingleton<IPeriodicScanSettings, PeriodicScanSettings>();
            registrar.RegisterSingleton<IDrivePathsProvider, DrivePathsProvider>();
            registrar.RegisterSingleton<IThreatHistoryService, ThreatHistoryService>();
            registrar.RegisterSingleton<IUsbManager, UsbManager>();

            registrar.RegisterSingleton<ScanFileSystemItemCommandLineHandler>();
            registrar.AppendContainerScopeService<AvCommandLineHandlerAppenderService>();
        }
    }
}
