using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Presentation.Views
{
    [DataTemplate(typeof(IFooterViewModel))]
    public partial class FooterView : UserControl
    {
        /// <summary>
        /// InitializeComponent builds the tree from the XAML; without it the control is empty.
        /// </summary>
        public FooterView()
        {
            InitializeComponent();
        }
    }
}
