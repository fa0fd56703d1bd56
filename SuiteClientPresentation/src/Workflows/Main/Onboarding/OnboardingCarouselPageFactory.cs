using Foundation.Annotations;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Client.Consent;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Presentation.Workflows.Main.Onboarding
{
    /// <summary>
    /// The first onboarding page: the carousel of the onboarding items the plugins add.
    /// </summary>
    internal sealed class OnboardingCarouselPageFactory : IOnboardingPageFactory
    {
        private readonly IFactory<IOnboardingViewModel> _factory;

        public OnboardingCarouselPageFactory(IFactory<IOnboardingViewModel> factory)
        {
            _factory = Check.NotNull(factory, nameof(factory));
        }

        /// <summary>
        /// This page reports Priority 0; how that compares with other pages depends on how the
        /// consumer orders Priority values.
        /// </summary>
        public int Priority => 0;

        /// <summary>
        /// The identity is created once per factory instance and stays the same across every Create
        /// call.
        /// </summary>
        public UserConsentIdentity Id { get; } = UserConsentIdentity.Create("Onboarding.Carousel");

        /// <summary>
        /// The dependencies are passed through unchanged to the view model factory.
        /// </summary>
        public IViewModel Create(params ExplicitDependency[] dependencies) => _factory.Create(dependencies);
    }
}
