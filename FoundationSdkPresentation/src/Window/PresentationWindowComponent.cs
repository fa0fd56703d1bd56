/*
 * Registers the main window holder and the do-nothing closing handler as singletons, neither of
 * which can override an earlier registration.
 */
namespace Foundation.Sdk.Presentation.Window
{
    using Annotations;
    using Foundation.Composition;

    public sealed class PresentationWindowComponent : ICompositionComponent
    {
        // ---------------------------------------- public methods

        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            // One registration lists all three service types, so IMainWindowControls,
            // ITaskBarControls and MainWindowHolder itself all resolve to the MainWindowHolder
            // implementation.
            registrar.RegisterSingleton(
                serviceTypes: [typeof(IMainWindowControls), typeof(ITaskBarControls), typeof(MainWindowHolder)],
                implementationType: typeof(MainWindowHolder),
                canOverrideRegistration: false);
            // A closing handler registered later with override replaces this do-nothing default.
            registrar.RegisterSingleton<IMainWindowClosingHandler, DefaultMainWindowClosingHandler>(canOverrideRegistration: false);
        }
    }
}
