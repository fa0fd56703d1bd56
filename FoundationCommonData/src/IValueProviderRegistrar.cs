namespace Foundation.Common.Data;

/// <summary>
/// An interface for objects that can register value providers.
/// </summary>
public interface IValueProviderRegistrar
{
	/// <summary>
	/// Registers a value provider.
	/// </summary>
	/// <param name="key">The key of the value provider.</param>
	/// <param name="valueProvider">The value provider that is to be registered.</param>
	/// <typeparam name="T">The type of value the provider contains.</typeparam>
	void Register<T>( string key, IValueProvider<T> valueProvider );
}
