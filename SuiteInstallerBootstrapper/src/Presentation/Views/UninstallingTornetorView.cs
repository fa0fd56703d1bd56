/*
 * Code-behind for the WPF control that the DataTemplate attribute pairs with
 * IUninstallingTornetorViewModel; the constructor loads XAML.
 */
using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Installer.Bootstrapper.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.Views;

[DataTemplate(typeof(IUninstallingTornetorViewModel))]
public partial class UninstallingTornetorView : UserControl
{
    public UninstallingTornetorView() => InitializeComponent();
}
