/*
 * One onboarding page: an integer Order and three string keys for the title, the description and
 * the image source.
 */
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Client.Presentation.ViewModels
{
    public interface IOnboardingItemViewModel : IViewModel
    {
        int Order { get; }

        string TitleKey { get; }

        string DescriptionKey { get; }

        string ImageSourceKey { get; }
    }
}
