/*
 * Keeps a read-only snapshot of a whitelist and sends changes to it through a separate controls
 * interface. Reads come from the contents source: its items are filtered, converted to element
 * types and stored as an immutable list. The list is rebuilt only when that source raises
 * ContentsChanged. Initialize must run first to subscribe and build the first snapshot; until then
 * Items is empty. Add, Remove and RemoveAll never touch the snapshot themselves, so their effect
 * shows in Items only after the contents source reports a change.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Calvotor.Abstractions.Whitelist;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Suite.Common.Av.Communication;

namespace Suite.Service.Av.Internal
{
    /// <summary>
    /// Represents a managed whitelist.
    /// </summary>
    internal sealed class Whitelist
        : IWhitelist, IInitializable, IDisposable
    {
        private readonly IWhitelistContents _whitelistContents;
        private readonly IWhitelistControls _whitelistControls;
        /// <summary>
        /// Starts empty so Items is never null before Initialize; the list is always replaced whole
        /// and never modified in place.
        /// </summary>
        private ImmutableList<WhitelistElement> _items = ImmutableList<WhitelistElement>.Empty;
        public Whitelist([NotNull] IWhitelistContents whitelistContents, [NotNull] IWhitelistControls whitelistControls)
        {
            _whitelistContents = Check.NotNull(whitelistContents, nameof(whitelistContents));
            _whitelistControls = Check.NotNull(whitelistControls, nameof(whitelistControls));
        }
        public event EventHandler ItemsChanged;
        public IImmutableList<WhitelistElement> Items => _items;
        public void Initialize()
        {
            // Subscribing before the first UpdateItems means a change raised after subscription
            // still leads to a refresh.
            _whitelistContents.ContentsChanged += WhitelistContentsChanged;
            UpdateItems();
        }

        public void Dispose()
        {
            // Only detaches the handler; the current snapshot stays readable after disposal.
            _whitelistContents.ContentsChanged -= WhitelistContentsChanged;
        }

        public void Add([NotNull] WhitelistElement element)
        {
            Check.NotNull(element, nameof(element));

            // Items is not updated here; the new element appears once the contents source raises
            // ContentsChanged.
            _whitelistControls.AddItem(element.Location, ConvertToWhitelistItemType(element.Type));
        }

        public void Remove([NotNull] WhitelistElement element)
        {
            Check.NotNull(element, nameof(element));

            _whitelistControls.RemoveItem(element.Location, ConvertToWhitelistItemType(element.Type));
        }

        public void RemoveAll()
        {
            _whitelistControls.Clear();
        }

        private static IEnumerable<WhitelistElement> ConvertToWhitelistElements(IEnumerable<WhitelistItem> input)
        {
            // Hidden items are dropped, so Items can hold fewer entries than Contents; each
            // remaining item keeps its pattern as the element's location.
            return input.Where(p => !p.IsHidden).Select(x => new WhitelistElement(x.Pattern, ConvertToWhitelistElementType(x.Type)));
        }

        private static WhitelistItemType ConvertToWhitelistItemType(WhitelistElementType element)
        {
            switch (element)
            {
                case WhitelistElementType.File:
                    return WhitelistItemType.File;
                case WhitelistElementType.Folder:
                    return WhitelistItemType.Folder;
                case WhitelistElementType.Weblink:
                    return WhitelistItemType.Weblink;
                default:
                    // Any type beyond File, Folder and Weblink throws, so an unmapped element type
                    // fails Add or Remove before the controls are called.
                    throw new NotImplementedException();
            }
        }

        private static WhitelistElementType ConvertToWhitelistElementType(WhitelistItemType element)
        {
            switch (element)
            {
                case WhitelistItemType.File:
                    return WhitelistElementType.File;
                case WhitelistItemType.Folder:
                    return WhitelistElementType.Folder;
                case WhitelistItemType.Weblink:
                    return WhitelistElementType.Weblink;
                default:
                    throw new NotImplementedException();
            }
        }

        private void WhitelistContentsChanged(object sender, EventArgs e)
        {
            UpdateItems();
        }

        private void UpdateItems()
        {
            // Swapping in a new list reference lets callers that already hold Items keep their old
            // snapshot. ItemsChanged fires after every rebuild, including the one in Initialize,
            // even when the contents did not change.
            _items = ImmutableList.CreateRange(ConvertToWhitelistElements(_whitelistContents.Contents));
            ItemsChanged.SafeInvoke(this, EventArgs.Empty);
        }
    }
}
