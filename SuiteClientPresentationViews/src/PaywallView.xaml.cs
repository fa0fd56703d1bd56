/*
 * WPF user control carrying a DataTemplate attribute for IPaywallViewModel; the constructor only
 * builds its XAML content.
 */
using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Presentation.Views
{
    [DataTemplate(typeof(IPaywallViewModel))]
    public partial class PaywallView : UserControl
    {
        public PaywallView()
        {
            InitializeComponent();
        }
    }
}
