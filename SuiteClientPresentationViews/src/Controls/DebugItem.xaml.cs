/*
 * A user control that shows one name and value pair, with both strings held in dependency
 * properties that default to null.
 */
using System.Windows;
using System.Windows.Controls;

namespace Suite.Client.Presentation.Views.Controls
{
	public partial class DebugItem :
		UserControl
	{
		public static readonly DependencyProperty ItemNameProperty =
			DependencyProperty.Register("ItemName", typeof (string), typeof (DebugItem), new PropertyMetadata(null));

		public string ItemName
		{
			get { return (string)GetValue(ItemNameProperty); }
			set { SetValue(ItemNameProperty, value); }
		}


		/// <summary>
		/// Typed as string, so a caller must format any other value before binding it here.
		/// </summary>
		public static readonly DependencyProperty ItemValueProperty =
			DependencyProperty.Register("ItemValue", typeof(string), typeof(DebugItem), new PropertyMetadata(null));

		public string ItemValue
		{
			get { return (string)GetValue(ItemValueProperty); }
			set { SetValue(ItemValueProperty, value); }
		}


		public DebugItem()
		{
			this.InitializeComponent();
		}
	}
}
