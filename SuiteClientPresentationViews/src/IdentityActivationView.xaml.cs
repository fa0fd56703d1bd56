/*
 * WPF user control tagged with a DataTemplate attribute naming IIdentityActivationViewModel; its
 * constructor only builds the XAML-defined content.
 */
using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Presentation.Views
{
    [DataTemplate(typeof(IIdentityActivationViewModel))]
    public partial class IdentityActivationView : UserControl
    {
        public IdentityActivationView()
        {
            InitializeComponent();
        }
    }
}
