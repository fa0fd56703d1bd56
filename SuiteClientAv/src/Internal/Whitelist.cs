/*
 * Keeps a client-side copy of the service's whitelist and sends change requests to the service.
 * Add, remove and remove-all only send a command, and they return false when the call throws a
 * ServiceCommunicationException. They never edit the local list themselves. The list changes only
 * when a WhitelistCallback arrives, and its full contents then replace the items under a lock.
 * Disposing ends that subscription.
 */
using Foundation.Common.Reactive;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Collections;
using Foundation.Rpc;
using Foundation.Rpc.Client;
using Suite.Client.Av.Communication;
using Suite.Common.Av.Communication;
using Suite.Common.Av.Communication.Commands;
using Suite.Common.Av.Communication.Callbacks;

namespace Suite.Client.Av.Internal
{
    internal sealed class Whitelist : IWhitelist, IDisposable
    {
        private readonly IServiceManagement serviceManagement;
        /// <summary>
        /// Holds the callback subscription, so disposing the bag stops further list updates.
        /// </summary>
        private readonly DisposableBag disposeBag = new DisposableBag();
        /// <summary>
        /// Exposed through Items, and replaced as a whole on each callback rather than edited item
        /// by item.
        /// </summary>
        private readonly ObservableList<WhitelistElement> elements = new ObservableList<WhitelistElement>();
        private readonly object perItemSyncRoot = new object();

        public Whitelist(IServiceManagement serviceManagement, ICallbackObservable callbackObservable)
        {
            Check.NotNull(serviceManagement, nameof(serviceManagement));
            Check.NotNull(callbackObservable, nameof(callbackObservable));

            this.serviceManagement = serviceManagement;
            // The subscription is kept in the bag so that Dispose can end it.
            this.disposeBag.Add(callbackObservable.GetObservable<WhitelistCallback>().Subscribe(OnWhitelistChanged));
        }

        public IObservableReadOnlyCollection<WhitelistElement> Items => this.elements;

        /// <inheritdoc />
        public void Dispose()
        {
            this.disposeBag.Dispose();
        }

        /// <inheritdoc />
        public async Task<bool> AddAsync(WhitelistElement element)
        {
            try
            {
                // Success means the service accepted the command, not that Items already shows the
                // change, which waits for the callback.
                await serviceManagement.ExecuteAsync(new WhitelistAddCommand(element)).ConfigureAwait(false);
            }
            catch (ServiceCommunicationException)
            {
                // Only communication failures become false, and any other exception propagates to
                // the caller.
                return false;
            }

            return true;
        }

        /// <inheritdoc />
        public async Task<bool> RemoveAsync(WhitelistElement element)
        {
            try
            {
                await serviceManagement.ExecuteAsync(new WhitelistRemoveCommand(element)).ConfigureAwait(false);
            }
            catch (ServiceCommunicationException)
            {
                return false;
            }

            return true;
        }

        /// <inheritdoc />
        public async Task<bool> RemoveAllAsync()
        {
            try
            {
                await serviceManagement.ExecuteAsync(new WhitelistRemoveAllCommand()).ConfigureAwait(false);
            }
            catch (ServiceCommunicationException)
            {
                return false;
            }

            return true;
        }

        private void OnWhitelistChanged(WhitelistCallback e)
        {
            UpdateItems(e.Whitelist);
        }

        private void UpdateItems(IEnumerable<WhitelistElement> items)
        {
            // Serializes resets so that two callbacks cannot rewrite the list at the same time.
            lock (this.perItemSyncRoot)
            {
                // Reset swaps the whole contents for the snapshot carried by the callback.
                this.elements.Reset(items);
            }
        }
    }
}
