/*
 * Registers the scanner services as singletons. One ScannerManager serves as both catalog and
 * factory, and ScannerAggregatorSupplier decorates the factory. ScannerAggregator provides both
 * events and aggregator control.
 */
using Calvotor.Abstractions.Scanner;
using Foundation.Composition;

namespace Calvotor.Scanner.Scanner
{
    public class ScannerManagerComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            registrar.RegisterSingleton<IScannerCatalog, IScannerFactory, ScannerManager>();
            registrar.RegisterSingletonDecorator<IScannerFactory, ScannerAggregatorSupplier>();

            registrar.RegisterSingleton<IScannerEvents, IScannerAggregatorControl, ScannerAggregator>();
            registrar.RegisterSingleton<IThreatIdGenerator, ThreatIdGenerator>();
        }
    }
}
