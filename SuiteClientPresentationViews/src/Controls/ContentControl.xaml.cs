/*
 * Extends TransitionControl so that each content element decides, through two attached Direction
 * properties, whether its swap is animated. The properties are read from the first visual child of
 * the template part named _PART_ContentPresenter, which is captured in OnApplyTemplate. When
 * content starts changing, a leaving element marked None finishes the switch at once through
 * EndSetContent. A leaving element marked Top raises ContentVanishTop instead, and Sb_Completed
 * finishes the switch later. After navigation brings in new content, an element marked Bottom
 * raises ContentAppearBottom.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Foundation.Sdk.Presentation.Controls;
using Suite.Client.Presentation.Views.Navigation;

namespace Suite.Client.Presentation.Views.Controls
{
	public partial class ContentControl :
		TransitionControl
	{
		public enum Direction
		{
			None,
			Left,
			Right,
			Top,
			Bottom
		}


		/// <summary>
		/// Registered without metadata, so an element that never sets it reads the enum default,
		/// None, and is switched out immediately.
		/// </summary>
		public static readonly DependencyProperty ContentVanishToDirectionProperty = DependencyProperty.RegisterAttached("ContentVanishToDirection", typeof(Direction), typeof(ContentControl));

		public static readonly DependencyProperty ContentAppearFromDirectionProperty = DependencyProperty.RegisterAttached("ContentAppearFromDirection", typeof(Direction), typeof(ContentControl));

		/// <summary>
		/// Direct routing means only handlers attached to this control itself receive the event; it
		/// does not bubble to ancestors.
		/// </summary>
		public static readonly RoutedEvent ContentVanishTopEvent = EventManager.RegisterRoutedEvent("ContentVanishTop", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(ContentControl));
		public event RoutedEventHandler ContentVanishTop
		{
			add { AddHandler(ContentVanishTopEvent, value); }
			remove { RemoveHandler(ContentVanishTopEvent, value); }
		}

		public static readonly RoutedEvent ContentAppearBottomEvent = EventManager.RegisterRoutedEvent("ContentAppearBottom", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(ContentControl));
		public event RoutedEventHandler ContentAppearBottom
		{
			add { AddHandler(ContentAppearBottomEvent, value); }
			remove { RemoveHandler(ContentAppearBottomEvent, value); }
		}

		public static Direction GetContentVanishToDirection(DependencyObject element)
		{
			Foundation.Annotations.Check.NotNull(element, "element");

			return (Direction)element.GetValue(ContentVanishToDirectionProperty);
		}

		public static void SetContentVanishToDirection(DependencyObject element, Direction value)
		{
			Foundation.Annotations.Check.NotNull(element, "element");

			element.SetValue(ContentVanishToDirectionProperty, value);
		}

		public static Direction GetContentAppearFromDirection(DependencyObject element)
		{
			Foundation.Annotations.Check.NotNull(element, "element");

			return (Direction)element.GetValue(ContentAppearFromDirectionProperty);
		}

		public static void SetContentAppearFromDirection(DependencyObject element, Direction value)
		{
			Foundation.Annotations.Check.NotNull(element, "element");

			element.SetValue(ContentAppearFromDirectionProperty, value);
		}


		public ContentControl()
		{
			InitializeComponent();
		}


		/// <summary>
		/// Stays null if the applied template has no part with that name, and then GetContent
		/// returns null and both handlers do nothing.
		/// </summary>
		private DependencyObject _contentPresenter;
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			_contentPresenter = GetTemplateChild("_PART_ContentPresenter");
		}


		private void Sb_Completed(object d, EventArgs e)
		{
			EndSetContent();
		}

		private void ContentControl_ContentChanging(object d, RoutedEventArgs e)
		{
			// With no current content there is nothing to animate, so the method returns without
			// calling EndSetContent.
			var content = GetContent();
			if (content == null)
			{
				return;
			}

			var vanishToDirection = GetContentVanishToDirection(content);
			if (vanishToDirection == Direction.None)
			{
				// There is no return here, but the Top check below cannot also match, so None
				// leads only to the immediate finish.
				EndSetContent();
			}

			if (vanishToDirection == Direction.Top)
			{
				// In this case EndSetContent is deferred; for example, a view whose root sets
				// ContentVanishToDirection to Top raises this event, and the switch completes in
				// Sb_Completed.
				RaiseEvent(new RoutedEventArgs(ContentVanishTopEvent));
			}
		}

		private void VisualChildrenChanged(object sender, RegionNavigatedEventArgs e)
		{
			// Navigation that leaves the region empty raises no appear event.
			if (e.Content == null)
			{
				return;
			}

			var content = GetContent();
			if (content == null)
			{
				return;
			}

			var appearFromDirection = GetContentAppearFromDirection(content);

			if (appearFromDirection == Direction.None)
			{
				return;
			}

			if (appearFromDirection == Direction.Bottom)
			{
				RaiseEvent(new RoutedEventArgs(ContentAppearBottomEvent));
			}
		}

		/// <summary>
		/// Reads the presenter's first visual child, which is the root element carrying the
		/// attached Direction values; it returns null when there is no presenter or it has no
		/// children.
		/// </summary>
		private DependencyObject GetContent()
		{
			if (_contentPresenter != null && VisualTreeHelper.GetChildrenCount(_contentPresenter) > 0)
			{
				return VisualTreeHelper.GetChild(_contentPresenter, 0);
			}
			return null;
		}
	}
}
