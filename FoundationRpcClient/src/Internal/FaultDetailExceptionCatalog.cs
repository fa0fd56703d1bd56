using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.ServiceModel;

using Foundation.Annotations;
using Foundation.Common.Collections;
using Foundation.Composition.Extensibility;
using Foundation.Rpc.Client.Faults;

namespace Foundation.Rpc.Client.Internal
{
	/// <summary>
	/// A catalog of specific fault detail exceptions. 
	/// </summary>
	internal sealed class FaultDetailExceptionCatalog : IDisposable
	{
		/// <summary>
		/// Maps a fault detail type to the ServiceFaultException subtype that carries it. Built
		/// lazily so that assemblies are only scanned on first use.
		/// </summary>
		private readonly Lazy<ConcurrentDictionary<Type, Type>> faultDetailTypes;
		/// <summary>
		/// The configured RPC service fault detail assemblies.
		/// </summary>
		private readonly IObservableReadOnlyCollection<IFaultDetailAssemblyCatalog> faultAssemblies;

		/// <summary>
		/// Initializes a new instance of the <see cref="FaultDetailExceptionCatalog"/> class.
		/// </summary>
		/// <param name="channelFactory">The RPC channel factory.</param>
		/// <param name="faultAssemblyCatalogRegister">The assemblies to recognise as containing fault detail exception types.</param>
		public FaultDetailExceptionCatalog(IChannelFactory channelFactory, IPluginCatalog<IFaultDetailAssemblyCatalog> faultAssemblyCatalogRegister)
		{
			Check.NotNull(channelFactory, nameof(channelFactory));
			Check.NotNull(faultAssemblyCatalogRegister, nameof(faultAssemblyCatalogRegister));

			this.faultAssemblies = faultAssemblyCatalogRegister.Plugins;

			// The collection-changed handler is attached inside the factory, so later
			// registrations are only picked up once the map has been built; earlier ones are
			// covered by the initial scan.
			this.faultDetailTypes = new Lazy<ConcurrentDictionary<Type, Type>>(() =>
			{
				var faultExceptionAssemblyCatalog = this.faultAssemblies.SelectMany(catalog => catalog.Assemblies);

				// Load the custom FaultException types from assemblies with a FaultException attribute from this rpc client and from the assembly that has
				// loaded this instance.
				var assembliesToCheck = faultExceptionAssemblyCatalog.Prepend(typeof(FaultExceptionAttribute).Assembly).Prepend(channelFactory.GetType().Assembly).Distinct();

				((INotifyCollectionChanged) this.faultAssemblies).CollectionChanged += this.OnFaultAssembliesReRegister;

				// If two exception types name the same detail type, the dictionary constructor
				// throws ArgumentException and the Lazy caches that failure.
				return new ConcurrentDictionary<Type, Type>(LoadCustomFaultExceptions(assembliesToCheck));
			});
		}

		/// <summary>
		/// Only detaches the handler, so calling Dispose before the map was built detaches a
		/// handler that was never attached.
		/// </summary>
		public void Dispose()
		{
			((INotifyCollectionChanged) this.faultAssemblies).CollectionChanged -= this.OnFaultAssembliesReRegister;
		}

		private static IEnumerable<KeyValuePair<Type, Type>> LoadCustomFaultExceptions(IEnumerable<Assembly> lookupAssemblies)
		{
			// GetExportedTypes throws for dynamic assemblies, which aborts the whole scan; types
			// that cannot be loaded (WPF under Mono) are skipped.
			var exceptionTypes = lookupAssemblies.SelectMany(assembly => LoadableTypes.Of(assembly, exportedOnly: true)).Where(type => type.IsAssignableTo(typeof(ServiceFaultException)));

			foreach (var exceptionType in exceptionTypes)
			{
				var typeCustomAttributes = exceptionType.GetCustomAttribute(typeof(FaultExceptionAttribute)) as FaultExceptionAttribute;

				if (typeCustomAttributes != null)
				{
					// Types without the attribute are ignored even when they derive from
					// ServiceFaultException.
					yield return new KeyValuePair<Type, Type>(typeCustomAttributes.DetailType, exceptionType);
				}
			}
		}

		/// <param name="fault">The fault to convert to a specific exception.</param>
		/// <param name="specificException">The created fault exception.</param>
		/// <returns><c>True</c> if a specific fault exception was found, otherwise <c>false</c>.</returns>
		public bool TryCreateException(Fault fault, out ServiceFaultException specificException)
		{
			Check.NotNull(fault, nameof(fault));

			// The fault is already at hand, so no FaultException is passed and the detail function
			// simply returns it.
			return this.TryCreateException(fault.GetType(), null, () => fault, out specificException);
		}

		public bool TryCreateException(Type faultType, FaultException faultException, Func<object> extractFaultDetailFunc, out ServiceFaultException specificException)
		{
			Check.NotNull(faultType, nameof(faultType));
			Check.NotNull(extractFaultDetailFunc, nameof(extractFaultDetailFunc));

			var types = this.faultDetailTypes.Value;

			if (types.TryGetValue(faultType, out var exceptionType))
			{
				// The preferred constructor takes the detail itself; otherwise the fallbacks below
				// need a (string, FaultException) or parameterless constructor, or Activator
				// throws MissingMethodException.
				var constructor = exceptionType.GetConstructor(new[] { faultType });

				if (constructor != null)
				{
					// The detail is only extracted once a matching constructor exists, which
					// avoids deserializing it for nothing.
					var fault = extractFaultDetailFunc.Invoke();

					specificException = (ServiceFaultException) constructor.Invoke(new[] { fault });

					return true;
				}

				if (faultException != null)
				{
					specificException = (ServiceFaultException) Activator.CreateInstance(exceptionType, faultException.Message, faultException);

					return true;
				}

				specificException = (ServiceFaultException) Activator.CreateInstance(exceptionType);

				return true;
			}

			// The lookup uses the exact runtime type, so a subclass of a registered detail type
			// does not match.
			specificException = null;

			return false;
		}

		private void OnFaultAssembliesReRegister(object o, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
		{
			// Only additions are handled; removed catalogs keep their entries.
			if (notifyCollectionChangedEventArgs.Action == NotifyCollectionChangedAction.Add)
			{
				foreach (var customFaultExceptions in LoadCustomFaultExceptions(notifyCollectionChangedEventArgs.NewItems.Cast<IFaultDetailAssemblyCatalog>().SelectMany(catalog => catalog.Assemblies)))
				{
					// Later registrations replace an existing mapping for the same detail type.
					this.faultDetailTypes.Value.AddOrUpdate(customFaultExceptions.Key, customFaultExceptions.Value, (type, type1) => customFaultExceptions.Value);
				}
			}
		}
	}
}
