using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// The second antivirus onboarding tip.
    /// </summary>
    public interface IAvOnboarding2ItemViewModel : IOnboardingItemViewModel
    {
    }
}
