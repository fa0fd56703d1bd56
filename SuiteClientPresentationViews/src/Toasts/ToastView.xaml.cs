/*
 * A user control whose DataTemplate attribute names IToastViewModel; its constructor only loads
 * the XAML markup.
 */
namespace Suite.Client.Presentation.Views.Toasts;

using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Presentation.ViewModels.Toasts;

[DataTemplate(typeof(IToastViewModel))]
public partial class ToastView : UserControl
{
    public ToastView()
    {
        InitializeComponent();
    }
}
