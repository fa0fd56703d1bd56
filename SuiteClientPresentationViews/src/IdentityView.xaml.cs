/*
 * WPF user control carrying a DataTemplate attribute for IIdentityViewModel; the constructor only
 * builds its XAML content.
 */
using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Presentation.Views
{
    [DataTemplate(typeof(IIdentityViewModel))]
    public partial class IdentityView : UserControl
    {
        public IdentityView()
        {
            InitializeComponent();
        }
    }
}
