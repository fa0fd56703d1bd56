/*
 * Shows the application in the Windows notification area through a WinForms NotifyIcon driven by a
 * tray view model. Initialize creates the view model, subscribes to its property and button
 * changes, sets the first icon and tooltip, builds a WPF ContextMenu from the buttons and makes
 * the icon visible. Dispose undoes the subscriptions, cleans up the view model and disposes the
 * icon. A left click runs the view model's tray command, and a right click opens the menu and
 * brings it to the foreground. Button changes run on the menu's dispatcher and are inserted by
 * each button's Order.
 */
using Foundation.Annotations;
using Foundation.Common.Interop;
using Foundation.Composition;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.Converters;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels.Tray;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace Suite.Client.Presentation.Views
{
    internal sealed class TrayIcon
        : IContainerScopeService, IDisposable
    {
        /// <summary>
        /// This class swaps the icon image on each state change and disposes the NotifyIcon in
        /// Dispose.
        /// </summary>
        private readonly global::System.Windows.Forms.NotifyIcon trayIcon;
        private readonly IFactory<ITrayViewModel> viewModelFactory;
        private readonly IProductInstance productInstance;

        /// <summary>
        /// Stays null until Initialize, so the mouse handlers and the button helpers check it
        /// before use.
        /// </summary>
        private ContextMenu trayMenu;
        /// <summary>
        /// Stays null until Initialize; Dispose and the left-click handler skip their view model
        /// work while it is null.
        /// </summary>
        private ITrayViewModel viewModel;
        private bool disposed;

        public TrayIcon(
            global::System.Windows.Forms.NotifyIcon notifyIcon,
            IFactory<ITrayViewModel> viewModelFactory,
            IProductInstance productInstance
        )
        {
            this.trayIcon = Check.NotNull( notifyIcon, nameof( notifyIcon ) );
            this.viewModelFactory = Check.NotNull( viewModelFactory, nameof( viewModelFactory ) );
            this.productInstance = Check.NotNull( productInstance, nameof( productInstance ) );
        }

        #region IInitializable Members

        public void Initialize()
        {
            viewModel = viewModelFactory.Create();
            viewModel.PropertyChanged += ViewModelPropertyChangedHandler;
            // The icon and tooltip are set from the current values here because the
            // PropertyChanged handler only reacts to later changes.
            UpdateIcon( viewModel.State );
            UpdateText( viewModel.ErrorMessage );
            trayIcon.MouseClick += Icon_MouseClickHandler;
            trayIcon.MouseDown += Icon_MouseDownHandler;
            // The menu has to exist before the buttons are added below, because AddTrayButton and
            // ClearTrayButtons do nothing while it is null.
            trayMenu = new ContextMenu();

            // Filling the menu and subscribing under SyncRoot stops any writer that takes the same
            // lock from changing the buttons between the two steps, so no change is missed or
            // applied twice.
            lock( viewModel.Buttons.SyncRoot )
            {
                Update( viewModel.Buttons );
                viewModel.Buttons.CollectionChanged += ButtonsChangedHandler;
            }
            trayIcon.Visible = true;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // The disposed flag makes repeated calls harmless, and the null check covers Dispose
            // without a prior Initialize.
            if( !disposed )
            {
                if( viewModel != null )
                {
                    viewModel.Buttons.CollectionChanged -= ButtonsChangedHandler;
                    viewModel.PropertyChanged -= ViewModelPropertyChangedHandler;
                    viewModel.Cleanup();
                }
                trayIcon.MouseClick -= Icon_MouseClickHandler;
                trayIcon.MouseDown -= Icon_MouseDownHandler;
                trayIcon.Dispose();
                disposed = true;
            }
        }

        #endregion

        private static Control Create( ITrayButtonViewModel buttonViewModel )
        {
            Control control;
            // A button with a null or empty description becomes a separator line instead of a
            // clickable item.
            if( string.IsNullOrEmpty( buttonViewModel.Description ) )
                control = new Separator();
            else
            {
                MenuItem menuItem = new MenuItem
                {
                    Header = buttonViewModel.Description,
                };
                if( !string.IsNullOrEmpty( buttonViewModel.IconKey ) )
                {
                    // The icon comes from application-wide resources and is used only when the key
                    // resolves to an Image; a missing key or another resource type leaves the item
                    // without an icon.
                    if( Application.Current.Resources[buttonViewModel.IconKey] is global::System.Windows.Controls.Image icon )
                    {
                        menuItem.Icon = icon;
                    }
                }
                // The view model's command is converted for WPF, and the item's enabled state is
                // read from CanExecute with a null parameter when the item is created.
                menuItem.Command = PresentationCommandConverter.Convert( buttonViewModel.Command );
                menuItem.IsEnabled = PresentationCommandConverter.Convert( buttonViewModel.Command ).CanExecute( null );
                control = menuItem;
            }

            // Both separators and items carry their view model, so AddTrayButton can read each
            // entry's Order and RemoveTrayButton can match it by reference.
            control.DataContext = buttonViewModel;
            return control;
        }

        private void Icon_MouseClickHandler( object sender, global::System.Windows.Forms.MouseEventArgs e )
        {
            // Only the left button runs the tray command, and clicks before Initialize are
            // ignored.
            if( e.Button == System.Windows.Forms.MouseButtons.Left &&
                viewModel != null )
            {
                // Left click
                viewModel.TrayCommand.Execute( null );
            }
        }

        private void Icon_MouseDownHandler( object sender, global::System.Windows.Forms.MouseEventArgs e )
        {
            if( e.Button == System.Windows.Forms.MouseButtons.Right &&
                trayMenu != null )
            {
                // Right click
                trayMenu.IsOpen = true;
                // The open menu's window is brought to the foreground through its handle; if the
                // menu has no HwndSource or the handle is zero, that step is skipped and the menu
                // just stays open.
                HwndSource source = PresentationSource.FromVisual( trayMenu ) as HwndSource;
                if( source != null )
                {
                    IntPtr handle = source.Handle;
                    if( handle != IntPtr.Zero )
                    {
                        Hwnd hwnd = Hwnd.FromIntPtr( handle );
                        hwnd.SetForeground();
                    }
                }
            }
        }

        private void ButtonsChangedHandler( object sender, NotifyCollectionChangedEventArgs e )
        {
            // BeginInvoke queues the update on the menu's dispatcher, so it runs on the thread
            // that owns the WPF menu after this handler returns. Before Initialize creates the
            // menu, the change is dropped.
            trayMenu?.Dispatcher.BeginInvoke( new global::System.Action( () =>
            {
                switch( e.Action )
                {
                    // Added buttons are placed by their Order rather than at the event's index.
                    case NotifyCollectionChangedAction.Add:
                        foreach( ITrayButtonViewModel buttonViewModel in e.NewItems.Cast<ITrayButtonViewModel>() )
                        {
                            AddTrayButton( buttonViewModel );
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach( ITrayButtonViewModel buttonViewModel in e.OldItems.Cast<ITrayButtonViewModel>() )
                        {
                            RemoveTrayButton( buttonViewModel );
                        }
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        ClearTrayButtons();
                        break;
                    // Replace and Move actions reach this branch and throw on the dispatcher
                    // thread, with the action name as the message.
                    default:
                        throw new NotImplementedException( $"{e.Action}" );
                }
            } ) );
        }

        private void ViewModelPropertyChangedHandler( object sender, PropertyChangedEventArgs e )
        {
            // The sender is cast rather than read from the field; property names other than the
            // two below are ignored.
            ITrayViewModel viewModel = (ITrayViewModel)sender;
            switch( e.PropertyName )
            {
                case nameof( ITrayViewModel.State ):
                    UpdateIcon( viewModel.State );
                    break;
                case nameof( ITrayViewModel.ErrorMessage ):
                    UpdateText( viewModel.ErrorMessage );
                    break;
            }
        }

        private void UpdateIcon( TrayState state )
        {
            string imagePath;
            // InternetOff and Progress share the loading icon and Completed uses the plain icon.
            // Every other state gets the error icon.
            switch( state )
            {
                case TrayState.InternetOff:
                    imagePath = "/Resources/Compiled/SVG/Brand/scc-icon-transparent-loading.ico";
                    break;
                case TrayState.Progress:
                    imagePath = "/Resources/Compiled/SVG/Brand/scc-icon-transparent-loading.ico";
                    break;
                case TrayState.Completed:
                    imagePath = "/Resources/Compiled/SVG/Brand/scc-icon-transparent.ico";
                    break;
                default:
                    imagePath = "/Resources/Compiled/SVG/Brand/scc-icon-transparent-error.ico";
                    break;
            }

            // A null resource stream becomes an ArgumentException that this catch does not handle.
            // An InvalidOperationException is swallowed and the previous icon stays.
            try
            { 
                var resourceInfo = Application.GetResourceStream( new Uri( "pack://application:,,," + imagePath ) );

                if( resourceInfo == null )
                    throw new ArgumentException( $"Image {imagePath} not supported by {nameof( UpdateIcon )} method." );

                // The old icon is disposed only after the new one is assigned, so the tray never
                // holds a disposed icon.
                var oldIcon = trayIcon.Icon;
                trayIcon.Icon = new Icon( resourceInfo.Stream );
                oldIcon?.Dispose();
            }
            catch( InvalidOperationException )
            {
            }
        }

        private void UpdateText( string text )
        {
            // A null message falls back to the product's display name, so the tooltip shows that
            // name while there is no error.
            trayIcon.Text = text ?? productInstance.DisplayName;
        }

        /// <summary>
        /// Rebuilds the menu from scratch: it clears the menu, then inserts each button by Order.
        /// </summary>
        private void Update( [NotNull][ItemCanBeNull]global::System.Collections.Generic.IEnumerable<ITrayButtonViewModel> buttonViewModels )
        {
            ClearTrayButtons();
            foreach( var buttonViewModel in buttonViewModels )
                AddTrayButton( buttonViewModel );
        }

        private void AddTrayButton( ITrayButtonViewModel buttonViewModel )
        {
            Control control = Create( buttonViewModel );

            // The new entry goes before the first entry with a strictly greater Order, or at the
            // end if there is none, so equal Orders keep arrival order. Example: with existing
            // Orders 1, 3, 3, a new Order 3 finds no greater entry and is appended after both 3s.
            // A new Order 2 stops at index 1 and goes before the first 3.
            int index = -1;
            for( int i = 0; i < trayMenu?.Items.Count; i++ )
            {
                // This cast relies on every menu entry being a Control whose DataContext is a
                // button view model, which holds for entries made by Create.
                ITrayButtonViewModel x = (ITrayButtonViewModel)( (Control)trayMenu.Items[i] ).DataContext;
                if( x.Order > buttonViewModel.Order )
                {
                    index = i;
                    break;
                }
            }

            if( index == -1 )
            {
                trayMenu?.Items.Add( control );
            }
            else
            {
                trayMenu?.Items.Insert( index, control );
            }
        }

        private void RemoveTrayButton( ITrayButtonViewModel buttonViewModel )
        {
            // Only the first entry whose DataContext is the same instance is removed; if none
            // matches, the menu is left unchanged.
            for( int i = 0; i < trayMenu?.Items.Count; i++ )
            {
                var map = trayMenu?.Items[i] as Control;

                if( map?.DataContext == buttonViewModel )
                {
                    trayMenu?.Items.RemoveAt( i );
                    break;
                }
            }
        }

        private void ClearTrayButtons()
        {
            trayMenu?.Items.Clear();
        }
    }
}
