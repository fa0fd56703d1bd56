using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Suite.Client.Presentation.ViewModels.Dialogs;
using Foundation.Sdk.Presentation.Composition;

namespace Suite.Client.Presentation.Views.Dialogs;

[DataTemplate (typeof (IMessageViewModel))]
public class MessageView : UserControl, IComponentConnector
{
    private bool _contentLoaded;

    public MessageView ()
    {
        InitializeComponent ();
    }

    [GeneratedCode ("PresentationBuildTasks", "10.0.14.0")]
    [DebuggerNonUserCode]
    public void InitializeComponent ()
    {
        if (_contentLoaded)
            return;
        _contentLoaded = true;
        var resourceLocator = new Uri ("/Suite.Client.Presentation.Views;component/dialogs/messageview.xaml",
            UriKind.Relative);
        Application.LoadComponent (this, resourceLocator);
    }

    [EditorBrowsable (EditorBrowsableState.Never)]
    [DebuggerNonUserCode]
    [GeneratedCode ("PresentationBuildTasks", "10.0.14.0")]
    void IComponentConnector.Connect (int connectionId, object target)
    {
        _contentLoaded = true;
    }
}
