/*
 * Registers both toast services as singletons in the composition container, so one instance of
 * each serves every consumer.
 */
using Foundation.Annotations;
using Foundation.Composition;

namespace Suite.Client.Presentation.ViewModels.Toasts {
    [UsedImplicitly]
    internal sealed class SuiteToastsComponent : ICompositionComponent {
        public void Register(ICompositionRegistrar registrar) {
            Check.NotNull(registrar, nameof(registrar));
            registrar.RegisterSingleton<IToastService, ToastService>(false);
            registrar.RegisterSingleton<IMessageToastService, MessageToastService>(false);
        }
    }
}
