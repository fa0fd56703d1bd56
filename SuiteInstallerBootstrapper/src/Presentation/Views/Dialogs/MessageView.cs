/*
 * Code-behind for the WPF control tied by the DataTemplate attribute to IMessageViewModel. Its
 * constructor loads the XAML markup.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Foundation.Installer.Bootstrapper.Presentation.Dialogs;
using Foundation.Sdk.Presentation.Composition;

namespace Suite.Installer.Bootstrapper.Presentation.Views.Dialogs;

[DataTemplate(typeof(IMessageViewModel))]
public partial class MessageView : UserControl
{
    public MessageView() => InitializeComponent();
}
