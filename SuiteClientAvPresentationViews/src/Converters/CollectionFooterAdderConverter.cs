using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Collections;

namespace Suite.Client.Av.Presentation.Views.Converters
{
    /// <summary>
    /// Returns a copy of the bound collection with one empty Grid of FooterHeight added as the last
    /// row, and keeps that copy in step with the source's change notifications. Because the footer
    /// stays last, an index in the source maps to the same index in the copy.
    /// </summary>
    [NoReorder]
    public class CollectionFooterAdderConverter : IValueConverter
    {
        #region <Properties>
        /// <summary>
        /// The height of the footer element appended to the collection.
        /// </summary>
        public double FooterHeight { get; set; }
        #endregion

        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Check arguments.
            Check.NotNull(value, nameof(value));

            #region <Members>
            // The copy holds the items plus the footer, so its count is always one more than the
            // source's count.
            var outList = new ObservableList<object>( );
            object outListLock = ( (ICollection) outList ).SyncRoot;
            var footerObject = new Grid
            {
                Height = FooterHeight
            };

            // To make sure that no changes are made to the collection while we're enumerating it, we need to lock
            // on the collection if it's synchronized or lock on a temp object.
            object sourceLock = value is ICollection ic && ic.IsSynchronized ? ic.SyncRoot : new object( );
            #endregion

            #region <Execute>
            lock ( sourceLock )
            {
                foreach ( object item in (IEnumerable) value )
                    outList.Add( item );
                // The footer is added after every source item so that it is always the last
                // element.
                outList.Add( footerObject );

                void CollectionChangedHandler( object sender, NotifyCollectionChangedEventArgs e )
                {
                    switch ( e.Action )
                    {
                    case NotifyCollectionChangedAction.Add:
                        lock ( outListLock )
                        {
                            // Source indices carry over directly because the footer only ever sits
                            // at the end. For example, inserting at source index 2 inserts at copy
                            // index 2.
                            for ( int i = 0; i < e.NewItems.Count; i++ )
                                outList.Insert( e.NewStartingIndex + i, e.NewItems[i] );
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        lock ( outListLock )
                        {
                            // Each RemoveAt shifts the later items down, so removing at the same
                            // starting index once per old item deletes the whole contiguous run.
                            for ( int i = 0; i < e.OldItems.Count; i++ )
                                outList.RemoveAt( e.OldStartingIndex );
                        }
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        lock ( outListLock )
                        {
                            lock ( sourceLock )
                            {
                                // Rebuilds the copy from the sender and adds the footer back. This
                                // assumes the sender can be cast to IEnumerable<object>.
                                outList.Clear( );

                                foreach ( object item in (IEnumerable<object>) sender )
                                    outList.Add( item );

                                outList.Add( footerObject );
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Move:
                        lock ( outListLock )
                        {
                            // Only one item is moved, so a Move that covers several items would
                            // leave the copy out of step with the source.
                            outList.Move( e.OldStartingIndex, e.NewStartingIndex );
                        }
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        lock ( outListLock )
                        {
                            // The replaced run keeps its source indices, so the old items are
                            // removed and the new items inserted at the same starting index.
                            for ( int i = 0; i < e.OldItems.Count; i++ )
                                outList.RemoveAt( e.OldStartingIndex );
                            for ( int i = 0; i < e.NewItems.Count; i++ )
                                outList.Insert( e.OldStartingIndex + i, e.NewItems[i] );
                        }
                        break;
                    default:
                        // Any other action is not handled and throws here.
                        throw new NotImplementedException(
                            $"A collection change handler for the {e.Action} is not implemented.");
                    }
                }

                // Detaches both handlers when the source reports it has been disposed, so the copy
                // stops following a dead collection.
                void DisposedHandler( object sender, EventArgs e )
                {
                    // Silly precaution in case the INotifyDisposed doesn't throw exceptions when
                    // a disposed object is tried to be disposed again.
                    if ( sender is INotifyDisposed notifyDI )
                        notifyDI.Disposed -= DisposedHandler;

                    if ( sender is INotifyCollectionChanged notifyCC )
                        notifyCC.CollectionChanged -= CollectionChangedHandler;
                }

                // Start listening for changes on the collection.
                if ( value is INotifyCollectionChanged icc )
                    icc.CollectionChanged += CollectionChangedHandler;

                // Unregister the handler when the object is disposed.
                if ( value is INotifyDisposed dispInsc )
                    dispInsc.Disposed += DisposedHandler;
            }
            #endregion

            // Return.
            return outList;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException( );
        }
        #endregion
    }
}
