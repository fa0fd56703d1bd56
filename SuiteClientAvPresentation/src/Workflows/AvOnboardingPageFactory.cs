using Foundation.Annotations;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Client.Av.Presentation.ViewModels;
using Suite.Client.Consent;
using Suite.Client.Presentation.Workflows.Main.Onboarding;

namespace Suite.Client.Av.Presentation.Workflows
{
    /// <summary>
    /// The onboarding page that offers the first scan; it collects the main education consent.
    /// </summary>
    internal sealed class AvOnboardingPageFactory : IOnboardingPageFactory
    {
        private readonly IFactory<IAvOnboardingViewModel> _factory;

        public AvOnboardingPageFactory(IFactory<IAvOnboardingViewModel> factory)
        {
            _factory = Check.NotNull(factory, nameof(factory));
        }

        /// <summary>
        /// Priority orders the onboarding pages: this page at 1 comes before the real-time page at
        /// 2.
        /// </summary>
        public int Priority => 1;

        public UserConsentIdentity Id => UserConsentIdentities.MainEducation;

        /// <summary>
        /// The explicit dependencies are passed unchanged to the view model factory.
        /// </summary>
        public IViewModel Create(params ExplicitDependency[] dependencies) => _factory.Create(dependencies);
    }

    /// <summary>
    /// The onboarding page that presents real-time protection; it follows the first-scan page.
    /// </summary>
    internal sealed class AvOnboardingRealtimePageFactory : IOnboardingPageFactory
    {
        private readonly IFactory<IAvOnboardingRealtimeViewModel> _factory;

        public AvOnboardingRealtimePageFactory(IFactory<IAvOnboardingRealtimeViewModel> factory)
        {
            _factory = Check.NotNull(factory, nameof(factory));
        }

        /// <summary>
        /// Priority 2 places this page after the first-scan page at 1.
        /// </summary>
        public int Priority => 2;

        /// <summary>
        /// The real-time education consent is the one this page collects.
        /// </summary>
        public UserConsentIdentity Id => UserConsentIdentities.RealtimeEducation;

        public IViewModel Create(params ExplicitDependency[] dependencies) => _factory.Create(dependencies);
    }
}
