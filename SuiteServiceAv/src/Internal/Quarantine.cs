/*
 * Keeps an immutable, in-memory list of quarantined items in step with the engine's quarantine
 * contents and forwards ignore and remove requests to the engine's quarantine controls. Initialize
 * loads the current contents and subscribes to the added, removed and reverted events. Each event
 * handler changes the list through ModifyItems, which swaps the list lock-free, raises
 * ItemsChanged and then runs the runner built on NotifyUpdatedDate. NotifyUpdatedDate stores the
 * current item ids and a new UpdatedDate in the data container when the ids differ from the stored
 * ones. Dispose or DisposeAsync unsubscribes and disposes that runner.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Diagnostics;
using Foundation.Common.Threading;
using Foundation.Composition;
using Microsoft.Extensions.Logging;
using Suite.Common.Av.Communication;
using IQuarantineContents = Calvotor.Abstractions.Quarantine.IQuarantineContents;
using IQuarantinedItem     = Suite.Common.Av.Communication.IQuarantinedItem;
using QuarantineItem       = Calvotor.Abstractions.Quarantine.QuarantineItem;
using IQuarantineControls  = Calvotor.Abstractions.Quarantine.IQuarantineControls;
using QuarantineException  = Calvotor.Abstractions.Quarantine.QuarantineException;

namespace Suite.Service.Av.Internal
{
    internal sealed class Quarantine : IQuarantine, IInitializable, IDisposable, IAsyncDisposable
    {
        private readonly ILogger                      _logger;
        private readonly IQuarantineContents          _quarantineContents;
        private readonly IQuarantineControls          _quarantineControls;
        /// <summary>
        /// Stores the ids of the item list as last written by NotifyUpdatedDate, under the
        /// "Ignored" key; each later run compares the current list against it.
        /// </summary>
        private readonly Valuable<Guid[]>             _ignoredItems;
        private readonly Valuable<DateTimeOffset>     _updatedDate;
        private readonly TaskRunner                   _notifyDbTaskRunner;
        private          IImmutableList<IQuarantinedItem> _items;
        /// <summary>
        /// Count of bulk ignore or remove calls now running; it is changed only through Interlocked
        /// in the IsRemovingOrIgnoring setter, so overlapping calls from several threads are all
        /// counted.
        /// </summary>
        private          int                          _state;

        public Quarantine(ILogger<Quarantine> logger, IQuarantineContents quarantineContents, IQuarantineControls quarantineControls, IDataContainer dataContainer)
        {
            // Set before the argument checks, so Items is never null on an instance that was
            // built.
            _items = ImmutableList<IQuarantinedItem>.Empty;
            Check.NotNull(logger,             nameof(logger));
            Check.NotNull(quarantineContents, nameof(quarantineContents));
            Check.NotNull(quarantineControls, nameof(quarantineControls));
            Check.NotNull(dataContainer,      nameof(dataContainer));

            _logger             = logger;
            _quarantineContents = quarantineContents;
            _quarantineControls = quarantineControls;
            _ignoredItems       = dataContainer.CreateValuable("Ignored", Array.Empty<Guid>());
            _updatedDate        = dataContainer.CreateValuable("UpdatedDate", DateTimeOffset.UtcNow);
            // The runner is handed NotifyUpdatedDate here and started from ModifyItems after each
            // list change.
            _notifyDbTaskRunner = new TaskRunner(NotifyUpdatedDate);
        }

        public DateTimeOffset UpdatedDate => _updatedDate.Value;

        public IImmutableList<IQuarantinedItem> Items => _items;

        public bool IsRemovingOrIgnoring
        {
            get { return _state > 0; }
            private set
            {
                // The event fires when the resulting count is 0 or 1: on 0→1 and 1→0, and also on
                // 2→1 when one of two overlapping calls ends.
                var state = value ? Interlocked.Increment(ref _state) : Interlocked.Decrement(ref _state);
                if (state == 0 || state == 1)
                {
                    IsRemovingOrIgnoringChanged.SafeInvoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler ItemsChanged;

        public event EventHandler IsRemovingOrIgnoringChanged;

        public event EventHandler UpdatedDateChanged;

        public void Initialize()
        {
            // Subscribing and taking the snapshot both happen inside the BlockMutation scope. The
            // snapshot replaces the whole list rather than merging with it.
            using (_quarantineContents.BlockMutation())
            {
                _quarantineContents.ItemsAdded    += HandleQuarantineContentsItemsAdded;
                _quarantineContents.ItemsRemoved  += HandleQuarantineContentsItemsRemoved;
                _quarantineContents.ItemsReverted += HandleQuarantineContentsItemsReverted;

                _logger.LogTrace("{0}: {1}", "Initialized from the engine's quarantine, item(s)", _quarantineContents.Items.Count);

                // Add the items from the product quarantine
                ModifyItems(_ => GetAllItems());
            }
        }

        public void Dispose()
        {
            // Unsubscribes before disposing the runner, so a late engine event does not call
            // ModifyItems against a disposed runner.
            _quarantineContents.ItemsAdded    -= HandleQuarantineContentsItemsAdded;
            _quarantineContents.ItemsRemoved  -= HandleQuarantineContentsItemsRemoved;
            _quarantineContents.ItemsReverted -= HandleQuarantineContentsItemsReverted;
            _notifyDbTaskRunner.Dispose();
        }

        public async ValueTask DisposeAsync()
        {
            _quarantineContents.ItemsAdded    -= HandleQuarantineContentsItemsAdded;
            _quarantineContents.ItemsRemoved  -= HandleQuarantineContentsItemsRemoved;
            _quarantineContents.ItemsReverted -= HandleQuarantineContentsItemsReverted;
            await _notifyDbTaskRunner.DisposeAsync().ConfigureAwait(false);
        }

        public void Ignore(IReadOnlyCollection<IQuarantinedItem> items)
        {
            Check.NotNull(items, nameof(items));

            // Raises the busy flag for the length of the call; finally lowers it again even if
            // IgnoreItemsCore throws.
            IsRemovingOrIgnoring = true;
            try
            {
                // The ids are copied into an array up front, and the detail string only labels the
                // log entry if the call fails.
                IgnoreItemsCore(items.Select(item => item.Id).ToArray(), "items");
            }
            finally
            {
                IsRemovingOrIgnoring = false;
            }
        }

        public void Ignore(IQuarantinedItem item)
        {
            Check.NotNull(item, nameof(item));

            IgnoreItemsCore(new[] { item.Id }, nameof(item));
        }

        public void IgnoreAll()
        {
            IsRemovingOrIgnoring = true;
            try
            {
                // Ids come from the engine's current contents, not from _items, so items the local
                // list has not yet caught up with are included.
                IgnoreItemsCore(_quarantineContents.Items.Select(file => file.Id).ToArray(), "all");
            }
            finally
            {
                IsRemovingOrIgnoring = false;
            }
        }

        public void Remove(IReadOnlyCollection<IQuarantinedItem> items)
        {
            Check.NotNull(items, nameof(items));

            IsRemovingOrIgnoring = true;
            try
            {
                RemoveItemsCore(items.Select(item => item.Id).ToArray(), "items");
            }
            finally
            {
                IsRemovingOrIgnoring = false;
            }
        }

        public void Remove(IQuarantinedItem item)
        {
            Check.NotNull(item, nameof(item));

            RemoveItemsCore(new[] { item.Id }, nameof(item));
        }

        public void RemoveAll()
        {
            IsRemovingOrIgnoring = true;
            try
            {
                RemoveItemsCore(_quarantineContents.Items.Select(file => file.Id).ToArray(), "all");
            }
            finally
            {
                IsRemovingOrIgnoring = false;
            }
        }

        /// <summary>
        /// Every engine item goes through this single conversion before it enters the list.
        /// </summary>
        private static IQuarantinedItem Convert(QuarantineItem file) => file.Convert();

        private void HandleQuarantineContentsItemsAdded(object sender, global::Calvotor.Abstractions.Quarantine.QuarantineItemsAddEventArgs e)
        {
            if (_logger.IsEnabled(LogLevel.Trace))
            {
                _logger.LogTrace("{0}: {1}", "Engine quarantine added", string.Join(", ", e.Items.Select(p => p.File.Name)));
            }
            // The sequence is lazy, so it is converted again on each retry of the compare-exchange
            // loop in ModifyItems.
            var items = e.Items.Select(Convert);
            ModifyItems(p => p.AddRange(items));
        }

        private void HandleQuarantineContentsItemsRemoved(object sender, global::Calvotor.Abstractions.Quarantine.QuarantineItemsRemoveEventArgs e)
        {
            if (_logger.IsEnabled(LogLevel.Trace))
            {
                _logger.LogTrace("{0}: {1}", "Engine quarantine removed", string.Join(", ", e.Items.Select(p => p.File.Name)));
            }
            var items = e.Items.Select(Convert);
            ModifyItems(p => p.RemoveRange(items));
        }

        private void HandleQuarantineContentsItemsReverted(object sender, global::Calvotor.Abstractions.Quarantine.QuarantineItemsRevertEventArgs e)
        {
            if (_logger.IsEnabled(LogLevel.Trace))
            {
                _logger.LogTrace("{0}: {1}", "Engine quarantine reverted", string.Join(", ", e.Items.Select(p => p.Item.File.Name)));
            }
            // A reverted item is taken out of the local list the same way as a removed one; the
            // revert entry's inner Item is what gets converted.
            var items = e.Items.Select(p => Convert(p.Item));
            ModifyItems(p => p.RemoveRange(items));
        }

        private void ModifyItems(Func<IImmutableList<IQuarantinedItem>, IImmutableList<IQuarantinedItem>> modifyAction)
        {
            IImmutableList<IQuarantinedItem> original, modified;
            // Optimistic loop: applies the change to a snapshot and publishes it only if no other
            // thread swapped _items in the meantime, otherwise retries. modifyAction can therefore
            // run more than once and must not have side effects.
            do
            {
                original = _items;
                modified = modifyAction(original);
            }
            while (Interlocked.CompareExchange(ref _items, modified, original) != original);

            _logger.LogTrace("{0}: {1}", "_items.Count", modified.Count);

            // Raised once per call after the swap succeeds, even if the change left the list the
            // same.
            ItemsChanged.SafeInvoke(this, EventArgs.Empty);

            _notifyDbTaskRunner.Run();
        }

        private void NotifyUpdatedDate()
        {
            var oldIgnoredItems = _ignoredItems.Value;
            var newIgnoredItems = _items.Select(x => x.Id).ToArray();
            // The comparison is order-sensitive. With stored [A, B] and current [B, A], both
            // lengths are 2, SequenceEqual is false, so the ids are written again and UpdatedDate
            // is set to now.
            if ((oldIgnoredItems.Length != newIgnoredItems.Length) ||
                !oldIgnoredItems.SequenceEqual(newIgnoredItems))
            {
                _ignoredItems.Value = newIgnoredItems;
                _updatedDate.Value  = DateTimeOffset.UtcNow;

                UpdatedDateChanged.SafeInvoke(this, EventArgs.Empty);
            }
        }

        private void IgnoreItemsCore(IReadOnlyCollection<Guid> ids, string errorDetail)
        {
            try
            {
                // Ignoring an item is carried out by reverting it in the engine's quarantine.
                _quarantineControls.Revert(ids);
            }
            catch (QuarantineException exception)
            {
                _logger.LogError(exception, "Item(s) could not be ignored. Detail: {0}", errorDetail);
            }
            catch (AggregateException exceptions) when (exceptions.InnerExceptions.All(p => p is QuarantineException))
            {
                // Only an aggregate made up entirely of quarantine errors is treated as expected.
                // An aggregate with no inner exceptions also matches, since All over an empty set
                // is true.
                _logger.LogError(exceptions, "Item(s) could not be ignored. Detail: {0}", errorDetail);
            }
            catch (Exception exception)
            {
                // Any other failure is logged and passed to ExceptionPolicy, but not rethrown, so
                // the public callers return normally.
                _logger.LogError(exception, "Unexpected error while ignoring. Detail: {0}", errorDetail);
                ExceptionPolicy.ReportException(exception);
            }
        }

        private void RemoveItemsCore(IReadOnlyCollection<Guid> ids, string errorDetail)
        {
            try
            {
                // Same three-level handling as IgnoreItemsCore, but it calls Remove on the engine
                // controls instead of Revert.
                _quarantineControls.Remove(ids);
            }
            catch (QuarantineException exception)
            {
                _logger.LogError(exception, "Item(s) could not be removed. Detail: {0}", errorDetail);
            }
            catch (AggregateException exceptions) when (exceptions.InnerExceptions.All(p => p is QuarantineException))
            {
                _logger.LogError(exceptions, "Item(s) could not be removed. Detail: {0}", errorDetail);
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Unexpected error while removing. Detail: {0}", errorDetail);
                ExceptionPolicy.ReportException(exception);
            }
        }

        /// <summary>
        /// Builds a fresh immutable list from the engine's contents; Initialize uses it to replace
        /// the local list as a whole.
        /// </summary>
        private IImmutableList<IQuarantinedItem> GetAllItems() => _quarantineContents.Items.Select(Convert).ToImmutableList();
    }
}
