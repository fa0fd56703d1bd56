/*
 * Code-behind for the WPF control that the DataTemplate attribute links to ISoftwareInfoViewModel;
 * the constructor loads its XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Installer.Bootstrapper.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.Views;

[DataTemplate(typeof(ISoftwareInfoViewModel))]
public partial class SoftwareInfoView : UserControl
{
    public SoftwareInfoView() => InitializeComponent();
}
