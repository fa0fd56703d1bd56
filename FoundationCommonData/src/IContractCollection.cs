using System.Collections.Generic;
using Foundation.Common.Data.Coding;

namespace Foundation.Common.Data;

/// <summary>
///     Interface defining a generic contract collection with add-only semantics with generic type extension
/// </summary>
/// <typeparam name="TPrototype">The type of elements within the collection</typeparam>
public interface IContractCollection<TPrototype> : IEnumerable<TPrototype>, ICloneable<IContractCollection<TPrototype>>, ISealable
	where TPrototype : class
{
	/// <summary>
	///     Number of items in the collection
	/// </summary>
	int Count { get; }
		
	/// <summary>
	///     Gets the item at the given index
	/// </summary>
	/// <param name="index">Item index</param>
	/// <returns>Item at given index</returns>
	TPrototype this[int index] { get; }

	/// <summary>
	///     Adds an item of type <typeparamref name="TPrototype" /> to the list.
	/// </summary>
	/// <returns>The created instance within this collection</returns>
	TPrototype Add();

	/// <summary>
	///     Adds an an item of concrete type <typeparamref name="TPrototypeExtension" /> to the list.
	///     <typeparamref name="TPrototypeExtension" /> must implement <typeparamref name="TPrototype" />
	/// </summary>
	/// <returns>The created instance within this collection</returns>
	TPrototypeExtension Add<TPrototypeExtension>( ) where TPrototypeExtension : class, TPrototype;
}
