/*
 * Registers the browser services as singletons. BrandDependantExternalUrlsSource is layered over
 * ExternalUrlsSource, so anything asking for IExternalUrlsSource receives the decorator holding
 * the base source.
 */
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;

namespace Suite.Common.Browser
{
    public sealed class BrowserComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterSingleton<IBrowserService, BrowserService>();
            registrar.RegisterSingleton<IExternalUrlsSource, ExternalUrlsSource>();
            registrar.RegisterSingletonDecorator<IExternalUrlsSource, BrandDependantExternalUrlsSource>();
        }
    }
}
