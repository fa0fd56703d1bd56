using System;
using Foundation.Annotations;

namespace Foundation.Rpc.Server
{
	/// <summary>
	/// Abstract handler class that partially implements <see cref="ICanHandle{TItem}"/> in case the main base type implements the interface.
	/// </summary>
	/// <typeparam name="TBase">The <see cref="Type"/> contained in the collection</typeparam>
	/// <typeparam name="TDerived">The derived <see cref="Type"/> to handle in the handler.</typeparam>
	public abstract class Handler<TBase, TDerived> : ICanHandle<TBase> where TBase : class where TDerived : TBase
	{
		/// <summary>
		/// Checks whether the given item can be handled by the handler.
		/// </summary>
		/// <param name="item">The item to be checked.</param>
		/// <returns><c>true</c> if it can be handled, <c>false</c> otherwise.</returns>
		public bool CanHandle(TBase item)
		{
			// A null item is never handled, because the is test fails for null.
			return item is TDerived;
		}

		/// <summary>
		/// Casts the given item to the given Type.
		/// </summary>
		/// <param name="item">The item to cast.</param>
		/// <returns>The casted item.</returns>
		protected TDerived AsHandleable(TBase item)
		{
			// Callers should check CanHandle first; the cast is delegated to Check.OfType and is
			// meant for items already known to be TDerived.
			return Check.OfType<TBase, TDerived>(item);
		}
	}
}
