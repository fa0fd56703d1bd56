/*
 * WPF view that the DataTemplate attribute marks for ICriticalDialogViewModel; the constructor
 * only loads its XAML.
 */
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Presentation.ViewModels.Dialogs;
using System.Windows;
using System.Windows.Controls;

namespace Suite.Client.Presentation.Views.Dialogs
{
	[DataTemplate(typeof(ICriticalDialogViewModel))]
	public partial class CriticalDialogView : UserControl
	{
		public CriticalDialogView()
		{
			this.InitializeComponent();
		}
	}
}
