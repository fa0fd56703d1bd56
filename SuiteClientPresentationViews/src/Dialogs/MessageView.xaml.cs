/*
 * Code-behind for a XAML user control tagged as the template for IMessageViewModel; its
 * constructor only loads the markup.
 */
using System.Windows.Controls;
using Suite.Client.Presentation.ViewModels.Dialogs;
using Foundation.Sdk.Presentation.Composition;

namespace Suite.Client.Presentation.Views.Dialogs;

[DataTemplate (typeof (IMessageViewModel))]
public partial class MessageView : UserControl
{
    public MessageView ()
    {
        InitializeComponent ();
    }
}
