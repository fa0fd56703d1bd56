namespace Foundation.Sdk.Presentation
{
    using System.Windows;
    using Annotations;
    using Foundation.Composition;
    using Markdown;
    using Markdown.Rendering;
    using Resources;
    using Rendering;
    using Services;
    using ViewModels.Tracking;
    using Window;

    public sealed class SdkPresentationWpfComponent : ICompositionComponent
    {
        // ---------------------------------------- public methods

        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            // Components are added in this order; the singleton registrations below do not
            // override, so a different earlier registration of the same service is an error.
            registrar.AddComponent<SdkPresentationDiagnosticsComponent>();
            registrar.AddComponent<PresentationResourcesComponent>();
            registrar.AddComponent<ViewModelTrackingComponent>();
            registrar.AppendToSingletonCollection<IContainerScopeService, WpfCollectionBindingSynchronizationService>();
            registrar.AddComponent<PresentationWindowComponent>();
            // Each scope service is appended once, so each container scope keeps one instance of
            // each.
            registrar.AppendContainerScopeService<RenderingSettingsService>(canDuplicateRegistration: false);
            registrar.AppendContainerScopeService<SecondInstanceAppStartHandler>(canDuplicateRegistration: false);
            registrar.AppendContainerScopeService<RemoteApplicationControl>(canDuplicateRegistration: false);
            // A hyperlink handler registered before this component is kept.
            registrar.RegisterSingleton<IHyperlinkHandler, HyperlinkHandler>(canOverrideRegistration: false);
        }
    }
}
