/*
 * Code-behind for a premium banner; its constructor loads the markup and the class adds nothing
 * further.
 */
using System.Windows;
using System.Windows.Controls;

namespace Suite.Client.Av.Presentation.Views.Controls
{
    /// <summary>
    /// Interaction logic for PremiumExpiredBanner.xaml
    /// </summary>
    public partial class PremiumExpiredBanner 
    {
        public PremiumExpiredBanner()
        {
            InitializeComponent();
        }
    }
}
