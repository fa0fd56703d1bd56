using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// The first antivirus onboarding tip.
    /// </summary>
    public interface IAvOnboarding1ItemViewModel : IOnboardingItemViewModel
    {
    }
}
