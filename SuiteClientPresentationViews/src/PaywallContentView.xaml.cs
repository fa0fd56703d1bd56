/*
 * WPF user control tagged with a DataTemplate attribute naming IPaywallContentViewModel; its
 * constructor only builds the XAML content.
 */
using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Presentation.Views
{
    [DataTemplate(typeof(IPaywallContentViewModel))]
    public partial class PaywallContentView : UserControl
    {
        public PaywallContentView()
        {
            InitializeComponent();
        }
    }
}
