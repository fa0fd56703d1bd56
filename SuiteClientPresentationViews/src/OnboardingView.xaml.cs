/*
 * WPF user control tagged with a DataTemplate attribute naming IOnboardingViewModel; its
 * constructor only builds the XAML-defined content.
 */
using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Presentation.Views
{
    [DataTemplate(typeof(IOnboardingViewModel))]
    public partial class OnboardingView : UserControl
    {
        public OnboardingView()
        {
            InitializeComponent();
        }
    }
}
