namespace Foundation.Common.Data
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using Foundation.Annotations;

	public static partial class ValueProviderExtensions
	{
		/// <summary>
		/// Subscribes <paramref name="handler"/> to the changes of <paramref name="valueProvider"/> when it
		/// reports them (is an <see cref="IValueChangedProvider{TValue}"/>); disposing
		/// <paramref name="subscription"/> unsubscribes it.
		/// </summary>
		/// <returns><see langword="true"/> if the provider reports changes and the handler was subscribed.</returns>
		public static Boolean TryObserveValueChanged<TValue>([NotNull] this IValueProvider<TValue> valueProvider,
			[NotNull] EventHandler<ValueEventArgs<TValue>> handler,
			[NotNullWhen(true)] out IDisposable? subscription)
		{
			Check.NotNull(valueProvider, nameof(valueProvider));
			Check.NotNull(handler, nameof(handler));

			if (valueProvider is IValueChangedProvider<TValue> changedProvider)
			{
				changedProvider.ValueChanged += handler;
				subscription = Disposable.Create(() => changedProvider.ValueChanged -= handler);
				return true;
			}

			subscription = null;
			return false;
		}
	}
}
