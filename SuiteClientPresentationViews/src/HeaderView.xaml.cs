/*
 * WPF user control carrying a DataTemplate attribute for IHeaderViewModel; the constructor only
 * builds its markup-defined content.
 */
using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Presentation.ViewModels.Header;

namespace Suite.Client.Presentation.Views
{
    [DataTemplate(typeof(IHeaderViewModel))]
    public partial class HeaderView : UserControl
    {
        public HeaderView()
        {
            InitializeComponent();
        }
    }
}
