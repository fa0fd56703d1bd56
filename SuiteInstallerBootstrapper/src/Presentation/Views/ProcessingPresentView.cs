/*
 * Code-behind for the WPF control that the DataTemplate attribute associates with
 * IProcessingPresentViewModel; its constructor loads the XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Installer.Bootstrapper.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.Views;

[DataTemplate(typeof(IProcessingPresentViewModel))]
public partial class ProcessingPresentView : UserControl
{
    public ProcessingPresentView() => InitializeComponent();
}
