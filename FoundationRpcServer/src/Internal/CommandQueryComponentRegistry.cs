using System;
using System.Collections.Generic;
using System.Threading;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Extensions;

namespace Foundation.Rpc.Server.Internal
{
	/// <summary>
	///  Tracks names of registered components.
	/// </summary>
    internal sealed class CommandQueryComponentRegistry
    {
		#region - Fields -

		private readonly HashSet<string> _registeredComponents;
		private readonly object _lock;

		private EventHandler _registeredComponentsChanged;

		#endregion


		#region - Ctors -

		/// <summary>
		/// Initializes a new instance of <see cref="CommandQueryComponentRegistry"/> class.
		/// </summary>
		public CommandQueryComponentRegistry()
        {
            _registeredComponents = new HashSet<string>();
			_lock = new object();
		}

		#endregion


		#region - Properties -

		/// <summary>
		/// The registered components.
		/// </summary>
		public IReadOnlyCollection<string> RegisteredComponents
        {
			// Count and contents are read under the lock, so they match each other.
			get { lock (_lock) return _registeredComponents.ToReadOnlyCollection(_registeredComponents.Count); }
        }

		#endregion


		#region - Events -

		/// <summary>
		/// Fired when the list of registered components changes.
		/// </summary>
		public event EventHandler RegisteredComponentsChanged
		{
			// Lock-free add: if another thread changes the delegate between the read and the swap,
			// the loop reads it again and retries.
			add
			{
				EventHandler original;
				EventHandler update;
				do
				{
					original = _registeredComponentsChanged;
					update = (EventHandler) Delegate.Combine(original, value);
				}
				while (original != Interlocked.CompareExchange(ref _registeredComponentsChanged, update, original));
			}
			// Same compare-and-swap retry as add.
			remove
			{
				EventHandler original;
				EventHandler update;
				do
				{
					original = _registeredComponentsChanged;
					update = (EventHandler) Delegate.Remove(original, value);
				}
				while (original != Interlocked.CompareExchange(ref _registeredComponentsChanged, update, original));
			}
		}

		#endregion


		#region - Methods: Public -

		/// <summary>
		/// Checks whether specified component is already registered.
		/// </summary>
		public bool IsRegistered(string componentName)
        {
            Check.NotNull(componentName, nameof(componentName));

			lock (_lock)
				return _registeredComponents.Contains(componentName);
		}

		/// <summary>
		/// Registers/associated new component with this channel.
		/// </summary>
		/// <param name="componentName">Name of the component to be registered.</param>
		/// <returns>
		/// Handle of this registration. Returned handle <b>must</b> be disposed, when
		/// this registration cease to exit or registration period expired.
		/// </returns>
		public IDisposable Register(string componentName)
		{
			Check.NotNull(componentName, nameof(componentName));

			var registered = false;
			// Add returns false for a name that is already present, so a duplicate registration
			// does not raise the event.
			lock (_lock)
				registered = _registeredComponents.Add(componentName);

			// The event is raised outside the lock, so handlers can call back into the registry
			// without deadlocking.
			if (registered)
				_registeredComponentsChanged?.Invoke(this, EventArgs.Empty);

			return Disposable.Create
			(
				() =>
				{
					// Only the handle whose call added the name removes it. Disposing a handle
					// from a duplicate registration leaves the earlier registration in place.
					if (registered)
					{
						lock (_lock)
							_registeredComponents.Remove(componentName);

						_registeredComponentsChanged?.Invoke(this, EventArgs.Empty);
					}
				}
			);
		}

		#endregion
	}
}
