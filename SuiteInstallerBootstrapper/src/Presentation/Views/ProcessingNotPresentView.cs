/*
 * Code-behind for the WPF control that the DataTemplate attribute pairs with
 * IProcessingNotPresentViewModel; the constructor loads its XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Installer.Bootstrapper.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.Views;

[DataTemplate(typeof(IProcessingNotPresentViewModel))]
public partial class ProcessingNotPresentView : UserControl
{
    public ProcessingNotPresentView() => InitializeComponent();
}
