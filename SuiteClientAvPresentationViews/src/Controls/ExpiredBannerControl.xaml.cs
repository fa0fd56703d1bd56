/*
 * Code-behind for an expired-state banner whose constructor only loads its markup, adding no
 * properties or behaviour.
 */
using System.Windows;
using System.Windows.Controls;

namespace Suite.Client.Av.Presentation.Views.Controls
{
    /// <summary>
    /// Interaction logic for ExpiredBannerControl.xaml
    /// </summary>
    public partial class ExpiredBannerControl
    {
        public ExpiredBannerControl()
        {
            InitializeComponent();
        }
    }
}
