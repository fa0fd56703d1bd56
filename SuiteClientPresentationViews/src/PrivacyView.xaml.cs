/*
 * WPF user control carrying a DataTemplate attribute for IPrivacyViewModel; the constructor only
 * builds its XAML content.
 */
using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Presentation.Views
{
    [DataTemplate(typeof(IPrivacyViewModel))]
    public partial class PrivacyView : UserControl
    {
        public PrivacyView()
        {
            InitializeComponent();
        }
    }
}
