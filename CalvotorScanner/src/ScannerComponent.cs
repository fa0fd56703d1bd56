using Calvotor.Abstractions.OnAccessScan;
using Calvotor.Abstractions.OnDemandScan;
using Calvotor.Abstractions.Quarantine;
using Calvotor.Abstractions.Update;
using Calvotor.Abstractions.Whitelist;
using Calvotor.Scanner.OnAccessScan;
using Calvotor.Scanner.OnDemandScan;
using Calvotor.Scanner.OnDemandScan.CatalogCollection;
using Calvotor.Scanner.OnDemandScan.ScanStrategies;
using Calvotor.Scanner.Quarantine;
using Calvotor.Scanner.Scanner;
using Calvotor.Scanner.Update;
using Calvotor.Scanner.Whitelist;
using Foundation.Annotations;
using Foundation.Composition;

namespace Calvotor.Scanner;

/// <summary>
/// Registers the engine-independent side of scanning: the scanner catalog, the on-demand scan,
/// the on-access scan setting, the quarantine, the allow list and the product's up-to-date state.
/// </summary>
public sealed class ScannerComponent : ICompositionComponent
{
    public void Register(ICompositionRegistrar registrar)
    {
        Check.NotNull(registrar, nameof(registrar));

        registrar.AddComponent<ScannerManagerComponent>();

        registrar.RegisterSingleton<IOnDemandScanControls, IOnDemandScanEvents, OnDemandScanImpl>();
        registrar.RegisterSingleton<IOnDemandScanStateProvider, IOnDemandScanStateControls, OnDemandScanStateProvider>();
        registrar.RegisterTransient<IOnDemandScanPathsEnumerator, OnDemandScanPathsEnumerator>();
        registrar.RegisterTransient<IOnDemandScannerItemsCollection, OnDemandScannerItemsCollection>();
        registrar.RegisterSingleton<IScanProgressStrategy, SimpleScanProgressStrategy>();
        registrar.RegisterSingletonDecorator<IScanProgressStrategy, ScanProgressSpeedStabilizationStrategyDecorator>();

        registrar.RegisterSingleton<IOnAccessScanSettingProvider, IOnAccessScanSettingControls, OnAccessScanSettings>();
        registrar.AppendContainerScopeService<OnAccessScanWatcher>();

        // One quarantine serves the public and the scanner's own interfaces.
        registrar.RegisterSingleton(
            new[]
            {
                typeof(IQuarantineContents), typeof(IQuarantineControls), typeof(IQuarantineDispositionProvider),
                typeof(IQuarantineContentsInternal), typeof(IQuarantineControlsInternal), typeof(IQuarantineMigrationControls)
            },
            typeof(QuarantineImpl));
        registrar.RegisterSingleton<IQuarantineFileOperations, QuarantineFileOperations>();
        registrar.RegisterSingleton<IQuarantineDispositionManager, QuarantineDispositionManager>();
        registrar.RegisterSingleton<IQuarantineDispositionStorage, QuarantineDispositionStorage>();
        registrar.RegisterSingleton<IDispositionIntegrityValidator, DispositionIntegrityValidator>();
        registrar.RegisterSingleton<IQuarantineStorage, QuarantineStorage>();
        registrar.AppendContainerScopeService<QuarantineWhitelistConnectorService>();

        registrar.RegisterSingleton<IWhitelistControls, IWhitelistContents, WhitelistImpl>();
        registrar.RegisterTransient<IWhitelistProvider, WhitelistProvider>();
        registrar.AppendContainerScopeService<WhitelistInitializationService>();

        registrar.RegisterSingleton<ISecurityProductStateProvider, SecurityProductStateProvider>();
    }
}
