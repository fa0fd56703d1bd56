using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Presentation.Views
{
    [DataTemplate(typeof(IAboutViewModel))]
    public partial class AboutView : UserControl
    {
        /// <summary>
        /// The DataTemplate attribute pairs this view with IAboutViewModel; the constructor only
        /// loads the markup.
        /// </summary>
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
