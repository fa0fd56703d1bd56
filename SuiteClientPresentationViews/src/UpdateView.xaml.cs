/*
 * Code-behind for the update control, tied to IUpdateViewModel by its DataTemplate attribute; the
 * constructor only loads its XAML markup.
 */
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Presentation.ViewModels.Update;
using System.Windows.Controls;

namespace Suite.Client.Presentation.Views
{
    [DataTemplate( typeof( IUpdateViewModel ) )]
    public partial class UpdateView
        : UserControl
    {
        public UpdateView()
        {
            InitializeComponent();
        }
    }
}
