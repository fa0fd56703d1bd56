/*
 * WPF user control tagged with a DataTemplate attribute naming IGenericDebugItemViewModel; its
 * constructor only builds the XAML-defined content.
 */
using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Presentation.Views
{
    [DataTemplate(typeof(IGenericDebugItemViewModel))]
    public partial class GenericDebugItemView : UserControl
    {
        public GenericDebugItemView()
        {
            InitializeComponent();
        }
    }
}
