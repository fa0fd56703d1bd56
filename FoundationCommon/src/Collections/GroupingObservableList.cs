using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;

namespace Foundation.Common.Collections
{
    /// <summary>
    /// A list that follows a source list, holding one item per key of its items, made from their
    /// group by a selector, in the order the keys first appear. A group whose items changed is made
    /// again; <c>onRemoved</c> is called for each made item that leaves the list.
    /// </summary>
    /// <typeparam name="T">The type of the source items.</typeparam>
    /// <typeparam name="TKey">The type of the key.</typeparam>
    /// <typeparam name="TGroup">The type of the made items.</typeparam>
    public sealed class GroupingObservableList<T, TKey, TGroup> : FollowingObservableList<T, TGroup>
    {
        private readonly Func<T, TKey> _keySelector;
        private readonly Func<IGrouping<TKey, T>, TGroup> _groupSelector;
        private readonly Action<TGroup> _onRemoved;
        private List<Group> _groups = new List<Group>();
        private List<Group> _dropped = new List<Group>();

        public GroupingObservableList(
            [NotNull] IObservableReadOnlyCollection<T> source,
            [NotNull] Func<T, TKey> keySelector,
            [NotNull] Func<IGrouping<TKey, T>, TGroup> groupSelector,
            [NotNull] Action<TGroup> onRemoved,
            bool disposeSource = false)
            : base(source, disposeSource)
        {
            _keySelector = Check.NotNull(keySelector, nameof(keySelector));
            _groupSelector = Check.NotNull(groupSelector, nameof(groupSelector));
            _onRemoved = Check.NotNull(onRemoved, nameof(onRemoved));
            Follow();
        }

        protected override IList<TGroup> Make()
        {
            var keyComparer = EqualityComparer<TKey>.Default;
            var previous = _groups;
            var groups = new List<Group>();
            foreach (var grouping in Enumerable.GroupBy(Source, _keySelector).ToList())
            {
                var items = grouping.ToArray();
                var kept = previous.FirstOrDefault(group => keyComparer.Equals(group.Key, grouping.Key) && group.Items.SequenceEqual(items));
                if (kept != null)
                {
                    previous.Remove(kept);
                    groups.Add(kept);
                }
                else
                {
                    groups.Add(new Group(grouping.Key, items, _groupSelector(grouping)));
                }
            }

            _groups = groups;
            _dropped = previous;
            return groups.Select(group => group.Made).ToList();
        }

        protected override void OnUpdated()
        {
            var dropped = _dropped;
            _dropped = new List<Group>();
            foreach (var group in dropped)
            {
                _onRemoved(group.Made);
            }
        }

        protected override void OnDisposing()
        {
            var groups = _groups;
            _groups = new List<Group>();
            Clear();
            foreach (var group in groups)
            {
                _onRemoved(group.Made);
            }
        }

        private sealed class Group
        {
            public Group(TKey key, T[] items, TGroup made)
            {
                Key = key;
                Items = items;
                Made = made;
            }

            public TKey Key { get; }

            public T[] Items { get; }

            public TGroup Made { get; }
        }
    }
}
