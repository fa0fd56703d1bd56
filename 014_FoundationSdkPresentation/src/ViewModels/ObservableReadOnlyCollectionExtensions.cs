/*
 * Runs an action whenever an observable read-only collection changes, or whenever one of its items
 * raises a property-change notification, optionally only for one property name. At construction a
 * subscription hooks every current item. It then follows the collection's change events, hooking
 * added items, unhooking removed ones and rehooking the whole contents on Reset. It records the
 * hooked items in its own list so that Dispose detaches exactly those. The source is cast to
 * INotifyCollectionChanged and to IEnumerable of INotifyPropertyChanged, so it must implement
 * both.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using Foundation.Annotations;
using Foundation.Common.Collections;

namespace Foundation.Sdk.Presentation.ViewModels
{
	public static class ObservableReadOnlyCollectionExtensions
	{
		public static IDisposable DeepBind(this IObservableReadOnlyCollection<INotifyPropertyChanged> source, Action action)
		{
            Check.NotNull(source, "source");
            Check.NotNull(action, "action");

			// An empty name means no filter, so every item notification runs the action.
			return new CollectionSubscription(source, string.Empty, action);
		}

		public static IDisposable DeepBind(this IObservableReadOnlyCollection<INotifyPropertyChanged> source, string sourcePropertyName, Action action)
		{
            Check.NotNull(source, "source");
            Check.NotEmpty(sourcePropertyName, "sourcePropertyName");
            Check.NotNull(action, "action");

			return new CollectionSubscription(source, sourcePropertyName, action);
		}

		public static IDisposable DeepBind<TProperty>(this IObservableReadOnlyCollection<INotifyPropertyChanged> source, Expression<Func<TProperty>> sourcePropertySelector, Action action)
		{
            Check.NotNull(source, "source");
            Check.NotNull(sourcePropertySelector, "sourcePropertySelector");
            Check.NotNull(action, "action");

			// The selector takes no parameter. For example, () => someItem.Name yields "Name";
			// only the member name is kept, not the object it is read from.
			string propertyName = GetMemberName(sourcePropertySelector);
			return new CollectionSubscription(source, propertyName, action);
		}

		private static string GetMemberName<T>(Expression<T> e)
		{
			var unary = e.Body as UnaryExpression;
			Expression ex = unary != null ? unary.Operand : e.Body;
			var member = ex as MemberExpression;
			if (member == null)
			{
				throw new ArgumentException("Not a member expression.", "e");
			}

			return member.Member.Name;
		}

		private sealed class CollectionSubscription : IDisposable
		{
			private readonly IObservableReadOnlyCollection<INotifyPropertyChanged> _source;
			private readonly Action _action;
			private readonly string _propertyName;
			/// <summary>
			/// Holds one entry per handler attached. An item that appears twice in the collection
			/// is hooked twice and runs the action twice per change.
			/// </summary>
			private readonly List<INotifyPropertyChanged> _subscribed = new List<INotifyPropertyChanged>();

			public CollectionSubscription(IObservableReadOnlyCollection<INotifyPropertyChanged> source, string propertyName, Action action)
			{
				_source = source;
				_action = action;
				_propertyName = propertyName;
				// Existing items are hooked before collection events are handled, so items present
				// at construction are covered.
				foreach (INotifyPropertyChanged item in (IEnumerable<INotifyPropertyChanged>)_source)
				{
					Subscribe(item);
				}
				((INotifyCollectionChanged)_source).CollectionChanged += OnCollectionChanged;
			}

			/// <summary>
			/// Items are unhooked from the list of items this subscription hooked, so items removed
			/// while subscribed were already unhooked in OnCollectionChanged.
			/// </summary>
			public void Dispose()
			{
				((INotifyCollectionChanged)_source).CollectionChanged -= OnCollectionChanged;
				UnsubscribeAll();
			}

			private void UnsubscribeAll()
			{
				foreach (INotifyPropertyChanged item in _subscribed)
					item.PropertyChanged -= OnItemPropertyChanged;
				_subscribed.Clear();
			}

			private void Subscribe(INotifyPropertyChanged item)
			{
				item.PropertyChanged += OnItemPropertyChanged;
				_subscribed.Add(item);
			}

			private void Unsubscribe(INotifyPropertyChanged item)
			{
				item.PropertyChanged -= OnItemPropertyChanged;
				// Removes only the first reference-equal entry, which matches the single handler
				// removed above. A duplicate item keeps its other subscription, and an override of
				// Equals cannot match a different object.
				int index = _subscribed.FindIndex(x => ReferenceEquals(x, item));
				if (index >= 0)
					_subscribed.RemoveAt(index);
			}

			private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
			{
				// Reset does not say which items left, so all hooks are dropped and rebuilt from
				// the current contents. Any item lists the arguments do carry are still handled
				// below.
				if (e.Action == NotifyCollectionChangedAction.Reset)
				{
					UnsubscribeAll();
					foreach (INotifyPropertyChanged item in (IEnumerable<INotifyPropertyChanged>)_source)
						Subscribe(item);
				}
				if (e.OldItems != null)
				{
					foreach (object oldItem in e.OldItems)
					{
						var item = oldItem as INotifyPropertyChanged;
						if (item != null)
							Unsubscribe(item);
					}
				}
				if (e.NewItems != null)
				{
					foreach (object newItem in e.NewItems)
					{
						var item = newItem as INotifyPropertyChanged;
						if (item != null)
							Subscribe(item);
					}
				}
				// Runs once for every collection change of any kind, including Move and Replace,
				// whatever the property filter.
				_action();
			}

			private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
			{
				// No filter: any property notification from any hooked item triggers the action.
				if (string.IsNullOrEmpty(_propertyName))
				{
					_action();
					return;
				}
				if (e.PropertyName == _propertyName)
					_action();
			}
		}
	}
}
