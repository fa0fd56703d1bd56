/*
 * Registers the main workflow's services with the composition container. The workflow and both
 * data acceptors are registered as transient and the onboarding carousel page factory as a
 * singleton. A plugin catalog is created for onboarding page factories, and a container-scope
 * PluginRegistrar appends the carousel factory to it.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Suite.Client.Presentation.Workflows.Main.Onboarding;

namespace Suite.Client.Presentation.Workflows.Main;

internal sealed class MainWorkflowComponent : ICompositionComponent
{
	public void Register(ICompositionRegistrar registrar)
	{
		Check.NotNull(registrar, nameof(registrar));

		registrar.RegisterPluginCatalog<IOnboardingPageFactory>();
		registrar.RegisterTransient<MainWorkflow>();
		registrar.RegisterTransient<Login.LoginDataAcceptor>();
		registrar.RegisterTransient<Verification.VerificationDataAcceptor>();
		registrar.RegisterSingleton<OnboardingCarouselPageFactory>();
		registrar.AppendContainerScopeService<PluginRegistrar<IOnboardingPageFactory, OnboardingCarouselPageFactory>>();
	}
}
