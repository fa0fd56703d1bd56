/*
 * Code-behind for the control shown for ISubscriptionNotPremiumViewModel, linked to it by the
 * DataTemplate attribute; the constructor only loads its XAML markup.
 */
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Presentation.ViewModels;
using System.Windows.Controls;

namespace Suite.Client.Presentation.Views
{
    [DataTemplate( typeof( ISubscriptionNotPremiumViewModel ) )]
    public partial class SubscriptionNotPremiumView
        : UserControl
    {
        public SubscriptionNotPremiumView()
        {
            InitializeComponent();
        }
    }
}
