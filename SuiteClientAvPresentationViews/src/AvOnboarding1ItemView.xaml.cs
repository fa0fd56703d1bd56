namespace Suite.Client.Av.Presentation.Views
{
    using Foundation.Sdk.Presentation.Composition;
    using Suite.Client.Av.Presentation.ViewModels;

    [DataTemplate(typeof(IAvOnboarding1ItemViewModel))]
    public partial class AvOnboarding1ItemView
    {
        /// <summary>
        /// Loads the markup; the DataTemplate attribute pairs this view with
        /// IAvOnboarding1ItemViewModel.
        /// </summary>
        public AvOnboarding1ItemView()
        {
            InitializeComponent();
        }
    }
}
