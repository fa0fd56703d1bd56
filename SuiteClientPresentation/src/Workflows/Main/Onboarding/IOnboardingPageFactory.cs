/*
 * Creates onboarding page view models from explicit dependencies; each factory also carries an
 * integer priority and a UserConsentIdentity id.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Composition.Lifetimes;
using Suite.Client.Consent;

namespace Suite.Client.Presentation.Workflows.Main.Onboarding
{
    public interface IOnboardingPageFactory
    {
        int Priority { get; }
        UserConsentIdentity Id { get; }
        IViewModel Create(params ExplicitDependency[] dependencies); 
    }
}
