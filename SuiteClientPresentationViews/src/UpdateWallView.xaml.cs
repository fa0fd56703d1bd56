/*
 * A user control whose DataTemplate attribute names IUpdateWallViewModel; its constructor only
 * loads the XAML markup.
 */
namespace Suite.Client.Presentation.Views;

using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Presentation.ViewModels;

[DataTemplate(typeof(IUpdateWallViewModel))]
public partial class UpdateWallView : UserControl
{
    public UpdateWallView()
    {
        InitializeComponent();
    }
}
