/*
 * WPF view that the DataTemplate attribute marks for ICustomDialogViewModel; the constructor only
 * loads its XAML.
 */
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Presentation.ViewModels.Dialogs;
using System.Windows;
using System.Windows.Controls;

namespace Suite.Client.Presentation.Views.Dialogs
{
	[DataTemplate(typeof(ICustomDialogViewModel))]
	public partial class CustomDialogView : UserControl
	{
		public CustomDialogView()
		{
			this.InitializeComponent();
		}
	}
}
