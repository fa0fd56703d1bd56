namespace Foundation.Sdk.Presentation.Window
{
    using Annotations;
    using Composition;

    public sealed class PresentationWindowComponent : ICompositionComponent
    {
        // ---------------------------------------- public methods

        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            // One shared instance serves all three service types, so window and taskbar calls
            // reach the same window.
            registrar.RegisterSingleton(
                serviceTypes: [typeof(IMainWindowControls), typeof(ITaskBarControls), typeof(MainWindowHolder)],
                concreteType: typeof(MainWindowHolder),
                overrideExisting: false);
            // A closing handler registered earlier replaces this do-nothing default.
            registrar.RegisterSingleton<IMainWindowClosingHandler, DefaultMainWindowClosingHandler>(overrideExisting: false);
        }
    }
}
