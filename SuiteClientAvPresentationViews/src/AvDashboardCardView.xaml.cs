namespace Suite.Client.Av.Presentation.Views
{
    using Foundation.Sdk.Presentation.Composition;
    using Suite.Client.Av.Presentation.ViewModels;

    [DataTemplate(typeof(IAvDashboardCardViewModel))]
    public partial class AvDashboardCardView
    {
        /// <summary>
        /// Loads the markup; the DataTemplate attribute pairs this view with
        /// IAvDashboardCardViewModel.
        /// </summary>
        public AvDashboardCardView()
        {
            InitializeComponent();
        }
    }
}
