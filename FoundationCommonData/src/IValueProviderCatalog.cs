using System.Diagnostics.CodeAnalysis;

namespace Foundation.Common.Data;

/// <summary>
/// A catalog containing value providers.
/// </summary>
public interface IValueProviderCatalog
{
	/// <summary>
	/// Gets a value provider from the catalog.
	/// </summary>
	/// <param name="key">The key that identifies the value provider in the catalog.</param>
	/// <typeparam name="T">The type of value that the value provider contains.</typeparam>
	/// <returns>The value provider from the catalog.</returns>
	IValueProvider<T> Get<T>( string key );

	/// <summary>
	/// Attempts to get a value provider from the catalog.
	/// </summary>
	/// <param name="key">The key that identifies the value provider in the catalog.</param>
	/// <param name="valueProvider">The value provider from the catalog, or <code>null</code> if the key does not exist or the type does not match.</param>
	/// <typeparam name="T">The type of value that the value provider contains.</typeparam>
	/// <returns>True if a value provider was found for the specified key, otherwise false.</returns>
	bool TryGet<T>( string key, [NotNullWhen(true)] out IValueProvider<T>? valueProvider );
}
