/*
 * WPF user control carrying a DataTemplate attribute for IMenuViewModel; the constructor only
 * builds its XAML content.
 */
using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Presentation.ViewModels.Menu;

namespace Suite.Client.Presentation.Views
{
    [DataTemplate(typeof(IMenuViewModel))]
    public partial class MenuView : UserControl
    {
        public MenuView()
        {
            InitializeComponent();
        }
    }
}
