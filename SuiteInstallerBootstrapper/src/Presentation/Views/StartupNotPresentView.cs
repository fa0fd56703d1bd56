/*
 * Code-behind for the WPF control that the DataTemplate attribute associates with
 * IStartupNotPresentViewModel. The constructor loads its XAML markup.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Installer.Bootstrapper.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.Views;

[DataTemplate(typeof(IStartupNotPresentViewModel))]
public partial class StartupNotPresentView : UserControl
{
    public StartupNotPresentView() => InitializeComponent();

}
