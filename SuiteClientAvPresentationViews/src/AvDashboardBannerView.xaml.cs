namespace Suite.Client.Av.Presentation.Views
{
    using Foundation.Sdk.Presentation.Composition;
    using Suite.Client.Av.Presentation.ViewModels;

    [DataTemplate(typeof(IAvDashboardBannerViewModel))]
    public partial class AvDashboardBannerView
    {
        /// <summary>
        /// Loads the markup; the DataTemplate attribute pairs this view with
        /// IAvDashboardBannerViewModel.
        /// </summary>
        public AvDashboardBannerView()
        {
            InitializeComponent();
        }
    }
}
