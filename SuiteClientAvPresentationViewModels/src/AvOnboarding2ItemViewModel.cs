/*
 * Supplies the fixed Order 1 and the resource key names for the second onboarding page's title,
 * description and image.
 */
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
	public class AvOnboarding2ItemViewModel : ViewModel, IAvOnboarding2ItemViewModel
	{
		public int Order => 1;

		public string TitleKey => "onboarding_2_title";

		public string DescriptionKey => "onboarding_2_desc";

		public string ImageSourceKey => "onboarding_2_img";
	}
}
