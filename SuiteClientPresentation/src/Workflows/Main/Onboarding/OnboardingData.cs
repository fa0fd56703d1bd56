/*
 * Has no members, so an instance carries only its type.
 */
namespace Suite.Client.Presentation.Workflows.Main.Onboarding;

public class OnboardingData
{
}
