namespace Suite.Client.Av.Presentation.Views
{
    using Foundation.Sdk.Presentation.Composition;
    using Suite.Client.Av.Presentation.ViewModels;

    [DataTemplate(typeof(IAvDashboardViewModel))]
    public partial class AvDashboardView
    {
        /// <summary>
        /// Loads the markup; the DataTemplate attribute pairs this view with IAvDashboardViewModel.
        /// </summary>
        public AvDashboardView()
        {
            InitializeComponent();
        }
    }
}
