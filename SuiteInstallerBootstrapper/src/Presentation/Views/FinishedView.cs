/*
 * Code-behind for the WPF control that the DataTemplate attribute links to IFinishedViewModel; the
 * constructor loads its XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Installer.Bootstrapper.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.Views;

[DataTemplate(typeof(IFinishedViewModel))]
public partial class FinishedView : UserControl
{
    public FinishedView() => InitializeComponent();
}
