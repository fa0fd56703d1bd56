/*
 * Pages through an onboarding sequence held in PagesListBox. Previous and Next move its selection
 * one step, and on the last page Next is swapped for the Begin button. The selected index is kept
 * in a static field on unload and restored on load. Each NextImage binding update moves the
 * previously stored image into CurrentImage and then raises PageChanged.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Suite.Client.Presentation.Views.Controls
{
    public sealed partial class OnBoardingControl : UserControl
    {
        /// <summary>
        /// Direct routing means only handlers attached to this control receive PageChanged; it does
        /// not bubble to parents.
        /// </summary>
        public static readonly RoutedEvent PageChangedEvent = EventManager.RegisterRoutedEvent(
            "PageChanged", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(OnBoardingControl));

        public static readonly DependencyProperty PagesProperty =
            DependencyProperty.Register("Pages", typeof(IEnumerable), typeof(OnBoardingControl),
                new PropertyMetadata(null));

        public static readonly DependencyProperty PageTemplateProperty =
            DependencyProperty.Register("PageTemplate", typeof(DataTemplate), typeof(OnBoardingControl),
                new PropertyMetadata(null));

        public static readonly DependencyProperty BeginCommandProperty =
            DependencyProperty.Register("BeginCommand", typeof(ICommand), typeof(OnBoardingControl),
                new PropertyMetadata(null));

        /// <summary>
        /// Static, so one index is shared by every instance and survives the control being unloaded
        /// and recreated.
        /// </summary>
        private static int _selectedIndex;

        /// <summary>
        /// Static. It holds the source NextImage had at the previous update, so CurrentImage always
        /// shows the image one update behind NextImage.
        /// </summary>
        private static ImageSource _lastImageSource;

        public OnBoardingControl()
        {
            InitializeComponent();
        }

        public event RoutedEventHandler PageChanged
        {
            add { AddHandler(PageChangedEvent, value); }
            remove { RemoveHandler(PageChangedEvent, value); }
        }

        public IEnumerable Pages
        {
            get { return (IEnumerable)GetValue(PagesProperty); }
            set { SetValue(PagesProperty, value); }
        }

        public ICommand BeginCommand
        {
            get { return (ICommand)GetValue(BeginCommandProperty); }
            set { SetValue(BeginCommandProperty, value); }
        }

        public DataTemplate PageTemplate
        {
            get { return (DataTemplate)GetValue(PageTemplateProperty); }
            set { SetValue(PageTemplateProperty, value); }
        }

        private void OnLoaded(object d, RoutedEventArgs e)
        {
            // Restores the index saved by OnUnloaded and sets the buttons here, because
            // OnSelectionChanged skips its update until the control is loaded.
            PagesListBox.SelectedIndex = _selectedIndex;
            UpdateButtonStates();
        }

        private void OnUnloaded(object d, RoutedEventArgs e)
        {
            _selectedIndex = PagesListBox.SelectedIndex;
        }

        private void OnPreviousClicked(object d, RoutedEventArgs e)
        {
            Previous();
        }

        private void OnNextClicked(object d, RoutedEventArgs e)
        {
            Next();
        }

        private void Previous()
        {
            if (PagesListBox.SelectedIndex > 0)
                PagesListBox.SelectedIndex--;
        }

        private void Next()
        {
            // With 3 items the indices are 0 to 2, so Next stops at 2. With no items the count
            // minus one is -1, and the -1 selection is never advanced.
            if (PagesListBox.SelectedIndex < PagesListBox.Items.Count - 1)
                PagesListBox.SelectedIndex++;
        }

        private void OnNextImageUpdated(object d, DataTransferEventArgs e)
        {
            // The stored image must be shown before it is overwritten. On the first update in the
            // process the field is still null, so CurrentImage gets no image.
            CurrentImage.Source = _lastImageSource;
            _lastImageSource = NextImage.Source;
            RaiseEvent(new RoutedEventArgs(PageChangedEvent));
        }

        private void OnSelectionChanged(object d, SelectionChangedEventArgs e)
        {
            if (!IsLoaded)
                return;
            UpdateButtonStates();
        }

        private void UpdateButtonStates()
        {
            // With 3 items, index 2 disables nothing here but shows Begin instead of Next. With no
            // items, index -1 disables Previous and also shows Begin.
            PreviousButton.IsEnabled = PagesListBox.SelectedIndex > 0;
            if (PagesListBox.SelectedIndex < PagesListBox.Items.Count - 1)
            {
                NextButton.Visibility = Visibility.Visible;
                BeginButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                NextButton.Visibility = Visibility.Collapsed;
                BeginButton.Visibility = Visibility.Visible;
            }
        }
    }
}
