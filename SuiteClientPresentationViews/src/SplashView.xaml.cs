/*
 * Code-behind for the splash screen control, tied to ISplashViewModel by its DataTemplate
 * attribute; the constructor only loads the XAML markup.
 */
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Presentation.ViewModels;
using System.Windows.Controls;

namespace Suite.Client.Presentation.Views
{
    [DataTemplate( typeof( ISplashViewModel ) )]
    public partial class SplashView
        : UserControl
    {
        public SplashView()
        {
            InitializeComponent();
        }
    }
}
