/*
 * Runs an action when one named property of an INotifyPropertyChanged source raises a change
 * notification, and returns an IDisposable that detaches it. The expression overload reads the
 * property name from a lambda and passes it to the string overload. The returned subscription
 * holds the source, and the source's event holds the subscription until Dispose runs.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation.ViewModels
{
	public static class NotifyPropertyChangedExtensions
	{
		public static IDisposable Bind<TSource>(this TSource source, string sourcePropertyName, Action action) where TSource : INotifyPropertyChanged
		{
            Check.NotEmpty(sourcePropertyName, "sourcePropertyName");
            Check.NotNull(action, "action");

			return new PropertyChangedSubscription<TSource>(source, sourcePropertyName, action);
		}
		public static IDisposable Bind<TSource, TProperty>(this TSource source, Expression<Func<TSource, TProperty>> sourcePropertySelector, Action action) where TSource : INotifyPropertyChanged
		{
            Check.NotNull(sourcePropertySelector, "sourcePropertySelector");
            Check.NotNull(action, "action");

			string propertyName = GetMemberName(sourcePropertySelector);
			return Bind(source, propertyName, action);
		}

		/// <summary>
		/// Unwraps one unary node, such as the Convert that boxing adds. For example, x =&gt;
		/// (object)x.Count yields "Count". A lambda that does not end in a member access, such as x
		/// =&gt; x.ToString(), throws.
		/// </summary>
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

		private sealed class PropertyChangedSubscription<TSource> : IDisposable where TSource : INotifyPropertyChanged
		{
			private readonly TSource _source;
			private readonly Action _action;
			private readonly string _propertyName;

			public PropertyChangedSubscription(TSource source, string propertyName, Action action)
			{
				_source = source;
				_action = action;
				_propertyName = propertyName;
				// The handler is attached here, so the action can run as soon as the constructor
				// returns.
				_source.PropertyChanged += OnPropertyChanged;
			}

			public void Dispose()
			{
				TSource source = _source;
				source.PropertyChanged -= OnPropertyChanged;
			}

			private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
			{
				// The comparison is exact and case-sensitive, so a notification for "count" does
				// not match "Count".
				if (e.PropertyName == _propertyName)
					_action();
			}
		}
	}
}
