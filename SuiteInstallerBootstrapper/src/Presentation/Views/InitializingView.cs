/*
 * Code-behind for the WPF control that the DataTemplate attribute links to IInitializingViewModel;
 * the constructor loads its XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Installer.Bootstrapper.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.Views;

[DataTemplate(typeof(IInitializingViewModel))]
public partial class InitializingView : UserControl
{
    public InitializingView() => InitializeComponent();
}
