/*
 * Code-behind for the WPF dialog control that the DataTemplate attribute pairs with
 * ICustomDialogViewModel; the constructor loads its XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using Foundation.Installer.Bootstrapper.Presentation.Dialogs;
using Foundation.Sdk.Presentation.Composition;

namespace Suite.Installer.Bootstrapper.Presentation.Views.Dialogs;

[DataTemplate(typeof(ICustomDialogViewModel))]
public partial class CustomDialogView : UserControl
{
    public CustomDialogView() => InitializeComponent();
}
