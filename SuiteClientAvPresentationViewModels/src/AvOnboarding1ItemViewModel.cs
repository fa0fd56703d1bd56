/*
 * Supplies the fixed Order 0 and the resource key names for the first onboarding page's title,
 * description and image.
 */
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
	public class AvOnboarding1ItemViewModel : ViewModel, IAvOnboarding1ItemViewModel
	{
		public int Order => 0;

		public string TitleKey => "onboarding_1_title";

		public string DescriptionKey => "onboarding_1_desc";

		public string ImageSourceKey => "onboarding_1_img";
	}
}
