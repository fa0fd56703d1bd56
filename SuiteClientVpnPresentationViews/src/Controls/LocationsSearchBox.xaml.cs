/*
 * Provides a location search field that a button reveals and a cancel button or Escape dismisses.
 * Its visibility and text are dependency properties that bind two-way by default, so each change
 * made here flows back to the bound source. Both ways of dismissing go through Cancel, which hides
 * the field and clears its text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Foundation.Annotations;

namespace Suite.Client.Vpn.Presentation.Views.Controls {
	public partial class LocationsSearchBox : UserControl {
		public static readonly DependencyProperty IsSearchVisibleProperty = DependencyProperty.Register("IsSearchVisible", typeof(bool), typeof(LocationsSearchBox),
			new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		
		public static readonly DependencyProperty SearchTextProperty = DependencyProperty.Register("SearchText", typeof(string), typeof(LocationsSearchBox),
			new FrameworkPropertyMetadata(default(string), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		
		public LocationsSearchBox() {
			InitializeComponent();
		}
		
		public bool IsSearchVisible {
			get { return (bool)GetValue(IsSearchVisibleProperty); }
			set { SetValue(IsSearchVisibleProperty, value); }
		}
		
		public string SearchText {
			get { return (string)GetValue(SearchTextProperty); }
			set { SetValue(SearchTextProperty, value); }
		}
		
		protected override void OnKeyDown(KeyEventArgs e) {
			Check.NotNull(e, nameof(e));

			base.OnKeyDown(e);

			// Escape cancels only while the field is shown and the inner text box itself has
			// focus. Base key handling runs first.
			if (e.Key == Key.Escape && IsSearchVisible && SearchBox.IsFocused) {
				Cancel();
			}
		}
		
		void OnShowButtonClick(object _, RoutedEventArgs __) {
			IsSearchVisible = true;
			SearchBox.Focus();
		}
		
		void OnCancelButtonClick(object _, RoutedEventArgs __) {
			Cancel();
		}

		void Cancel() {
			IsSearchVisible = false;
			// The text is reset to an empty string, not null, so a bound source receives "".
			SearchText = string.Empty;
		}
	}
}
