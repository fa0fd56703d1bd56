using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Presentation.Views
{
    [DataTemplate(typeof(IDashboardViewModel))]
    public partial class DashboardView : UserControl
    {
        public DashboardView()
        {
            // Builds the tree from the XAML; without it the control is empty.
            InitializeComponent();
        }
    }
}
