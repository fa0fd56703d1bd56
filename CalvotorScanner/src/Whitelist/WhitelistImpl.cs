/*
 * Keeps an in-memory list of whitelist patterns, each typed as prefix, suffix or exact and
 * possibly hidden, and writes the visible ones to a protected JSON file. Every change swaps in a
 * new immutable list through a compare-and-swap loop, then may queue a save through the task
 * runner and raises ContentsChanged. Initialize loads the file and merges its items without saving
 * them back. Save takes one snapshot of the list and writes only the visible items, grouped by
 * type, so hidden items exist only in memory.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Calvotor.Abstractions.Whitelist;
using Calvotor.Common.Config;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Diagnostics;
using Foundation.Common.IO;
using Foundation.Common.Security;
using Foundation.Common.Serialization;
using Foundation.Common.Threading;
using Foundation.Composition;
using Microsoft.Extensions.Logging;

namespace Calvotor.Scanner.Whitelist
{
    internal sealed class WhitelistImpl : IWhitelistControls, IWhitelistContents, IInitializable, IDisposable, IAsyncDisposable
    {
        private readonly ILogger logger;
        private readonly ILocationsProvider locationsProvider;
        private readonly IFileSystem fileSystem;
        private readonly TaskRunner taskRunner;

        /// <summary>
        /// The list is never mutated; it is replaced as a whole, so a list returned by Contents
        /// stays unchanged.
        /// </summary>
        private IImmutableList<WhitelistItem> whitelistItems;

        /// <summary>
        /// Raised after every update, including loads and hidden additions, which do not save.
        /// </summary>
        private EventHandler FireContentsChanged;


        public WhitelistImpl(ILogger<WhitelistImpl> logger, ILocationsProvider locationsProvider, IFileSystem fileSystem)
        {
            whitelistItems = ImmutableList<WhitelistItem>.Empty;

            Check.NotNull(logger, nameof(logger));
            Check.NotNull(locationsProvider, nameof(locationsProvider));
            Check.NotNull(fileSystem, nameof(fileSystem));

            this.logger = logger;
            this.locationsProvider = locationsProvider;
            this.fileSystem = fileSystem;

            taskRunner = new TaskRunner(Save);
        }

        public IImmutableList<WhitelistItem> Contents => whitelistItems;

        public event EventHandler ContentsChanged
        {
            add => FireContentsChanged += value;
            remove => FireContentsChanged -= value;
        }

        public void AddItem(string pattern, WhitelistItemType type)
        {
            AddItemInternal(pattern, type, false);
        }

        public void AddHiddenItem(string pattern, WhitelistItemType type)
        {
            AddItemInternal(pattern, type, true);
        }

        private void AddItemInternal(string pattern, WhitelistItemType type, bool isHidden)
        {
            // RemoveItem passes patterns through the same call, so both build items from the same
            // form of the pattern.
            pattern = pattern.TrimWin32LongPath();
            var item = new WhitelistItem(pattern, type, isHidden);

            // Hidden additions skip the save, since CollectType would drop them anyway;
            // ImmutableList.Add keeps duplicates, so adding the same item twice stores it twice.
            UpdateContentsInternal(x => x.Add(item), !isHidden);

            logger.LogDebug("Add: {newItem}", item);
        }

        public void RemoveItem(string pattern, WhitelistItemType type)
        {
            pattern = pattern.TrimWin32LongPath();
            var item = new WhitelistItem(pattern, type, false);

            // If no equal item exists, Remove returns the list unchanged, but the save and the
            // event still run.
            UpdateContentsInternal(x => x.Remove(item));

            logger.LogDebug("Remove: {itemToRemove}", item);
        }

        public void Clear()
        {
            // Only visible items are dropped; hidden ones survive a Clear.
            UpdateContentsInternal(x => x.Where(p => p.IsHidden).ToImmutableList());
            logger.LogDebug("Clear");
        }

        /// <summary>
        /// Publishes the result only if the field still holds the reference that was read,
        /// otherwise it retries from the newer value. If threads A and B both read list L and A
        /// swaps in L+a first, B's exchange fails, and B reruns its transform on L+a to give L+a+b.
        /// A transform may therefore run more than once.
        /// </summary>
        private static void UpdateAtomically<T>(ref T location, Func<T, T> transform) where T : class
        {
            T current, updated;
            do
            {
                current = location;
                updated = transform(current);
            }
            while (!ReferenceEquals(Interlocked.CompareExchange(ref location, updated, current), current));
        }

        private void UpdateContentsInternal(Func<IImmutableList<WhitelistItem>, IImmutableList<WhitelistItem>> transform, bool saveContents = true)
        {
            UpdateAtomically(ref whitelistItems, transform);

            // False for hidden additions and for Load, so neither schedules a write.
            if (saveContents)
            {
                taskRunner.Run();
            }

            RaiseContentsChanged();
        }

        private void RaiseContentsChanged()
        {
            FireContentsChanged.SafeInvoke(this, EventArgs.Empty);
        }

        public void Initialize()
        {
            Load();
        }

        public void Dispose()
        {
            taskRunner.Dispose();
        }

        public async ValueTask DisposeAsync()
        {
            await taskRunner.DisposeAsync().ConfigureAwait(false);
        }

        private void Load()
        {
            try
            {
                var file = locationsProvider.WhitelistFile;
                if (fileSystem.File.Exists(file))
                {
                    using var lowLevelStream = fileSystem.FileStream.Create(locationsProvider.WhitelistFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                    // Decodes the bytes written through the protecting stream in Save.
                    using var exposing = ObjectProtector.CreateExposingStream(lowLevelStream);
                    var data = ObjectFormatter.ReadJson<WhitelistData>(exposing);
                    if (data != null)
                    {
                        // Null sets are skipped, so a file missing one key still loads the other
                        // two.
                        var loaded = CombineWithTyped(
                            (data.Prefixes, WhitelistItemType.Prefix),
                            (data.Suffixes, WhitelistItemType.Suffix),
                            (data.Exacts, WhitelistItemType.Exact)
                            );

                        // AddRange appends to the current list, so items added before Initialize
                        // are kept, ahead of the loaded ones.
                        UpdateContentsInternal(x => x.AddRange(loaded), false);
                    }
                }
            }
            catch(Exception ex)
            {
                // Any failure is logged and ignored; the list keeps whatever it held before.
                logger.LogError(ex, "{errorMessage}", "Failed to load settings");
            }
        }

        private void Save()
        {
            try
            {
                var file = locationsProvider.WhitelistFile;
                var folder = fileSystem.Path.GetDirectoryName(file);
                if (!fileSystem.Directory.Exists(folder))
                {
                    fileSystem.Directory.CreateDirectory(folder);
                }

                // FileMode.Create truncates an existing file, and FileShare.None blocks other
                // readers while writing.
                using (var lowLevelStream = fileSystem.FileStream.Create(file, FileMode.Create, FileAccess.Write, FileShare.None))
                using (var protecting = ObjectProtector.CreateProtectingStream(lowLevelStream))
                {
                    // Read once so all three sets come from the same list even while updates run.
                    var copy = whitelistItems;
                    var data = new WhitelistData
                    {
                        Prefixes = CollectType(copy, WhitelistItemType.Prefix),
                        Suffixes = CollectType(copy, WhitelistItemType.Suffix),
                        Exacts = CollectType(copy, WhitelistItemType.Exact)
                    };

                    ObjectFormatter.WriteJson(data, protecting);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "{errorMessage}", "Failed to save settings");
                // Unlike Load, save failures are also passed to ExceptionPolicy.
                ExceptionPolicy.ReportException(ex);
            }
        }

        [DataContract]
        private class WhitelistData
        {
            [DataMember(Name = "prefixes")]
            internal IImmutableSet<string> Prefixes { get; set; }

            [DataMember(Name = "suffixes")]
            internal IImmutableSet<string> Suffixes { get; set; }

            /// <summary>
            /// This key is what the file stores; renaming it would leave exact patterns in existing
            /// files unread.
            /// </summary>
            [DataMember(Name = "exactes")]
            internal IImmutableSet<string> Exacts { get; set; }
        }


        /// <summary>
        /// Lazily flattens each group into items of its type, all marked visible.
        /// </summary>
        internal static IEnumerable<WhitelistItem> CombineWithTyped(params (IEnumerable<string> items, WhitelistItemType type)[] items)
        {
            foreach (var (sfx, type) in items)
            {
                if (sfx != null)
                {
                    foreach (var s in sfx)
                    {
                        yield return new WhitelistItem(s, type, false);
                    }
                }
            }
        }

        /// <summary>
        /// Hidden items are dropped, and duplicate patterns of the same type collapse into one
        /// entry in the hash set.
        /// </summary>
        internal static IImmutableSet<string> CollectType(IImmutableList<WhitelistItem> whitelistItems, WhitelistItemType type)
        {
            return whitelistItems
                .Where(p => p.Type == type)
                .Where(p => !p.IsHidden)
                .Select(p => p.Pattern)
                .ToImmutableHashSet();
        }
    }
}
