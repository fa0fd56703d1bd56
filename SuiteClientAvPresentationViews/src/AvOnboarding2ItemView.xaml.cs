namespace Suite.Client.Av.Presentation.Views
{
    using Foundation.Sdk.Presentation.Composition;
    using Suite.Client.Av.Presentation.ViewModels;

    [DataTemplate(typeof(IAvOnboarding2ItemViewModel))]
    public partial class AvOnboarding2ItemView
    {
        /// <summary>
        /// Loads the markup; the DataTemplate attribute pairs this view with
        /// IAvOnboarding2ItemViewModel.
        /// </summary>
        public AvOnboarding2ItemView()
        {
            InitializeComponent();
        }
    }
}
