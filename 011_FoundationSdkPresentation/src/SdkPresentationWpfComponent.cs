namespace Foundation.Sdk.Presentation
{
    using System.Windows;
    using Annotations;
    using Composition;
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

            // Components are added in this order; the singleton registrations below use
            // overrideExisting false, so an earlier registration of the same service wins.
            registrar.AddComponent<SdkPresentationDiagnosticsComponent>();
            registrar.AddComponent<PresentationResourcesComponent>();
            registrar.AddComponent<ViewModelTrackingComponent>();
            registrar.AppendToSingletonCollection<IContainerScopeService, WpfCollectionBindingSynchronizationService>();
            registrar.AddComponent<PresentationWindowComponent>();
            // These scope services must not be transient, so each container scope keeps one
            // instance of each.
            registrar.AppendContainerScopeService<RenderingSettingsService>(allowTransient: false);
            registrar.AppendContainerScopeService<SecondInstanceAppStartHandler>(allowTransient: false);
            registrar.AppendContainerScopeService<RemoteApplicationControl>(allowTransient: false);
            // A hyperlink handler registered before this component is kept.
            registrar.RegisterSingleton<IHyperlinkHandler, HyperlinkHandler>(overrideExisting: false);
        }
    }
}
