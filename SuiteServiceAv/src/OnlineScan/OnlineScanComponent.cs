/*
 * Wires online-scan support into the composition container. It adds the antivirus component and
 * binds that component's API URL source and HTTP handler factory interfaces to suite-specific
 * singleton implementations.
 */
using Foundation.AuraPlatform.Antivirus;
using Foundation.Composition;

namespace Suite.Service.Av.OnlineScan
{
    internal sealed class OnlineScanComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Foundation.Annotations.Check.NotNull(registrar, nameof(registrar));

            registrar.AddComponent<AntivirusComponent>();
            registrar.RegisterSingleton<IAntivirusApiUrlsSource, Suite.Service.Av.AuraPlatform.SuiteAntivirusApiUrlsSource>();
            registrar.RegisterSingleton<IAntivirusHttpMessageHandlerFactory, SuiteAntivirusHttpMessageHandlerFactory>();
        }
    }
}
