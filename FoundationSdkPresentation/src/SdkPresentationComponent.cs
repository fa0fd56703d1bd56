namespace Foundation.Sdk.Presentation
{
    using Annotations;
    using Foundation.Composition;
    using Threading;
    using ViewModels.Navigation;

    /// <summary>
    /// The view-model side of the presentation SDK: the UI thread scheduler and the regions.
    /// </summary>
    public sealed class SdkPresentationComponent : ICompositionComponent
    {
        // ---------------------------------------- public methods

        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.AddComponent<PresentationThreadingComponent>();
            registrar.AddComponent<NavigationComponent>();
        }
    }
}
