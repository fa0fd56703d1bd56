/*
 * Code-behind for the WPF header control that the DataTemplate attribute pairs with
 * IHeaderViewModel; its constructor loads the XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Installer.Bootstrapper.Presentation.ViewModels;

namespace Suite.Installer.Bootstrapper.Presentation.Views;

[DataTemplate(typeof(IHeaderViewModel))]
public partial class HeaderView : UserControl
{
    public HeaderView() => InitializeComponent();}
