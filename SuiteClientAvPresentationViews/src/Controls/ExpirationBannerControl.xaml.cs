/*
 * Code-behind for a banner user control; the constructor only loads the markup, and no behaviour
 * is defined here.
 */
using System.Windows.Controls;

using Foundation.Common.Instrumentation;

namespace Suite.Client.Av.Presentation.Views.Controls
{
    /// <summary>
    /// Interaction logic for ExpirationBannerControl.xaml
    /// </summary>
    public partial class ExpirationBannerControl : UserControl
    {
        public ExpirationBannerControl()
        {
            InitializeComponent();
        }
    }
}
