/*
 * Finds the child view models of a view model by reflection and reports each new child once, and
 * each child leaving after its own cleanup. Each IViewModel-typed or view-model-sequence property
 * is read at once and re-read when the property changes. Observable collections are also watched.
 * Every subscription made is undone when the parent is cleaned up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using Foundation.Annotations;
using Foundation.Common.Collections;
using Foundation.Sdk.Composition;

namespace Foundation.Sdk.Presentation.ViewModels.Tracking.Internal
{
    internal sealed class ViewModelChildrenListener
    {
        private readonly IViewModel viewModel;
        private readonly Action<IViewModel> onChildViewModelAdded;
        private readonly Action<IViewModel> onChildViewModelRemoved;
        /// <summary>
        /// Undo actions for every property binding and collection subscription, run together on
        /// parent cleanup.
        /// </summary>
        private readonly List<Action> unsubscribers;
        /// <summary>
        /// The children reported so far; it keeps the add callback from firing twice for the same
        /// child.
        /// </summary>
        private readonly HashSet<IViewModel> children;

        public ViewModelChildrenListener(IViewModel viewModel, Action<IViewModel> onChildViewModelAdded, Action<IViewModel> onChildViewModelRemoved)
        {
            Check.NotNull(viewModel, nameof(viewModel));
            Check.NotNull(onChildViewModelAdded, nameof(onChildViewModelAdded));
            Check.NotNull(onChildViewModelRemoved, nameof(onChildViewModelRemoved));

            this.viewModel = viewModel;
            this.onChildViewModelAdded = onChildViewModelAdded;
            this.onChildViewModelRemoved = onChildViewModelRemoved;
            unsubscribers = new List<Action>();
            children = new HashSet<IViewModel>();
            // Children present at construction are reported here, before the cleanup handler is
            // attached.
            BindChildViewModels();
            ((ICleanableComponent)this.viewModel).CleanedUp += CleanupSubscriptions;
        }

        private void BindChildViewModels()
        {
            var childProperties = ChildPropertiesCache.GetChildProperties(viewModel.GetType());
            foreach (var childProperty in childProperties)
            {
                // Properties whose type is neither a single view model nor a sequence of them are
                // skipped.
                if (typeof(IViewModel).IsAssignableFrom(childProperty.PropertyType)
                    || typeof(IEnumerable<IViewModel>).IsAssignableFrom(childProperty.PropertyType))
                {
                    BindChildViewModel(childProperty);
                }
            }
        }

        private void CleanupSubscriptions(object sender, EventArgs e)
        {
            ((ICleanableComponent)viewModel).CleanedUp -= CleanupSubscriptions;
            // Runs every recorded undo action; the child handlers attached in AddChildViewModel
            // are not removed here.
            unsubscribers.ForEach(unsubscriber => unsubscriber());
        }

        private void BindChildViewModel(PropertyInfo childProperty)
        {
            // The current value is read once now, then again each time the property changes
            // through the binding.
            HandleChildPropertyChanged();
            var unsubscriber = viewModel.Bind(childProperty.Name, HandleChildPropertyChanged);
            unsubscribers.Add(unsubscriber.Dispose);

            void HandleChildPropertyChanged()
            {
                var propertyValue = childProperty.GetValue(viewModel);

                if (propertyValue is IViewModel childViewModel)
                {
                    AddChildViewModel(childViewModel);
                    return;
                }
                else if (propertyValue is IEnumerable<IViewModel> childViewModels)
                {
                    var lockable = childViewModels as ICollection;
                    // When the collection reports synchronized access, enumeration holds its
                    // SyncRoot; otherwise the lock is on a new object.
                    lock (lockable != null && lockable.IsSynchronized ? lockable.SyncRoot : new object())
                    {
                        AddChildViewModels(childViewModels);
                    }
                }

                // This check runs after the sequence branch, so the current items are already
                // added when the subscription starts.
                if (propertyValue is IObservableReadOnlyCollection<IViewModel> observableCollection)
                {
                    void HandleChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
                    {
                        // Each change re-enumerates the whole collection, and the set filters out
                        // children already known. A removal from the collection causes no
                        // callback; a child leaves only through its cleanup.
                        var children = (IEnumerable<IViewModel>)sender;
                        AddChildViewModels(children);
                    }

                    observableCollection.CollectionChanged += HandleChildrenCollectionChanged;
                    unsubscribers.Add(() => observableCollection.CollectionChanged -= HandleChildrenCollectionChanged);
                }
            }
        }

        private void AddChildViewModels(IEnumerable<IViewModel> childViewModels)
        {
            foreach (var childViewModel in childViewModels)
            {
                AddChildViewModel(childViewModel);
            }
        }

        private void AddChildViewModel(IViewModel childViewModel)
        {
            // HashSet.Add returns false for a child already present, so a repeated child attaches
            // no second handler.
            var added = children.Add(childViewModel);

            if (added)
            {
                ((ICleanableComponent)childViewModel).CleanedUp += HandleChildViewModelCleanedUp;
                onChildViewModelAdded(childViewModel);
            }
        }

        private void HandleChildViewModelCleanedUp(object sender, EventArgs e)
        {
            var childViewModel = (IViewModel)sender;
            ((ICleanableComponent)childViewModel).CleanedUp -= HandleChildViewModelCleanedUp;
            // The callback fires only if the child was still in the set.
            var removed = children.Remove(childViewModel);

            if (removed)
            {
                onChildViewModelRemoved(childViewModel);
            }
        }
    }
}
