/*
 * A Button that adds one bindable string property, Title, which defaults to null and can be bound
 * by a style or template.
 */
using System.Windows;
using System.Windows.Controls;

namespace Suite.Client.Presentation.Views.Controls
{

	public class BadgeButton :
		Button
	{
		public static readonly DependencyProperty TitleProperty =
			DependencyProperty.Register ("Title", typeof (string), typeof (BadgeButton), new PropertyMetadata (null));

		public string Title
		{
			get { return (string)GetValue (TitleProperty); }
			set { SetValue (TitleProperty ,value); }
		}
	}
}
