/*
 * Registers the platform event tracking services as singletons, after the base component's own
 * registrations have run.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Tracking.AuraPlatform;
using Foundation.Tracking.AuraPlatform.Abstraction;

namespace Suite.Common.AuraPlatform.Events
{
    public sealed class PlatformEventTrackingComponent : AuraPlatformTrackingComponentBase
    {
        public override void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            base.Register(registrar);

            registrar.RegisterSingleton<IPlatformEventApiHttpMessageHandlerFactory, PlatformEventApiHttpMessageHandlerFactory>();
            registrar.RegisterSingleton<IPlatformEventApiUrlsSource, PlatformEventApiUrlsSource>();
            registrar.RegisterSingleton<IPlatformEventRecordStorage, PlatformEventRecordStorage>();
            // This line follows the storage registration it decorates. The optimizer's constructor
            // takes an IPlatformEventRecordStorage, so consumers asking for that interface receive
            // the optimizer wrapping PlatformEventRecordStorage.
            registrar.RegisterSingletonDecorator<IPlatformEventRecordStorage, PlatformEventRecordStorageSaveOptimizer>();
            registrar.RegisterSingleton<IPlatformEventDeviceNameProvider, PlatformEventDeviceNameProvider>();
        }
    }
}
