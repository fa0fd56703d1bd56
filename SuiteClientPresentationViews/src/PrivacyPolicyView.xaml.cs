/*
 * WPF user control tagged with a DataTemplate attribute naming IPrivacyPolicyViewModel; its
 * constructor only builds the XAML-defined content.
 */
using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Presentation.Views
{
    [DataTemplate(typeof(IPrivacyPolicyViewModel))]
    public partial class PrivacyPolicyView : UserControl
    {
        public PrivacyPolicyView()
        {
            InitializeComponent();
        }
    }
}
