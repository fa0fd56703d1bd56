/*
 * Code-behind for the WPF control that the DataTemplate attribute associates with
 * IIncompatibleSoftwareWarningViewModel. The constructor loads its XAML markup.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Installer.Bootstrapper.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.Views;

[DataTemplate(typeof(IIncompatibleSoftwareWarningViewModel))]
public partial class IncompatibleSoftwareWarningView : UserControl
{
    public IncompatibleSoftwareWarningView() => InitializeComponent();
}
