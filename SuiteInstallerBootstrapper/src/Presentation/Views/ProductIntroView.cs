/*
 * Code-behind for a WPF user control; the constructor loads its XAML.
 */
using System.Windows.Controls;

namespace Suite.Installer.Bootstrapper.Presentation.Views;

public partial class ProductIntroView : UserControl
{
    public ProductIntroView() => InitializeComponent();
}
