using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Presentation.Views
{
    [DataTemplate(typeof(IEmailConfirmedViewModel))]
    public partial class EmailConfirmedView : UserControl
    {
        /// <summary>
        /// InitializeComponent builds the tree from the XAML; without it the control is empty.
        /// </summary>
        public EmailConfirmedView()
        {
            InitializeComponent();
        }
    }
}
