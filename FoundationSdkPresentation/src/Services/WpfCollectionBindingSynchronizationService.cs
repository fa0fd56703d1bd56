/*
 * While initialized, handles WPF's CollectionRegistering event. For a collection that reports
 * IsSynchronized and whose binding parent is an IViewModel, it enables cross-thread collection
 * synchronization using the collection's SyncRoot as the lock, and disables it again when that
 * view model raises CleanedUp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Data;
using Foundation.Composition;
using Foundation.Sdk.Presentation.ViewModels;

namespace Foundation.Sdk.Presentation.Services
{
    internal sealed class WpfCollectionBindingSynchronizationService : IContainerScopeService, IDisposable
    {
        public void Initialize()
        {
            BindingOperations.CollectionRegistering += OnCollectionRegistering;
        }

        public void Dispose()
        {
            BindingOperations.CollectionRegistering -= OnCollectionRegistering;
        }

        private void OnCollectionRegistering(object? _, CollectionRegisteringEventArgs e)
        {
            // Collections that do not implement ICollection become null here and are skipped.
            var collection = e.Collection as ICollection;
            if(collection?.IsSynchronized == true)
            {
                // Synchronized collections whose parent is not an IViewModel get no
                // synchronization.
                if(e.Parent is IViewModel viewModel)
                {
                    BindingOperations.EnableCollectionSynchronization(e.Collection as IEnumerable, collection.SyncRoot);
                    // The local handler captures the event arguments and unsubscribes itself
                    // first, so the disable step runs at most once per registration.
                    void ViewModelCleanedUp(object? sender, System.EventArgs args)
                    {
                        viewModel.CleanedUp -= ViewModelCleanedUp;
                        BindingOperations.DisableCollectionSynchronization(e.Collection as IEnumerable);
                    }
                    viewModel.CleanedUp += ViewModelCleanedUp;
                }
            }
        }
    }
}
