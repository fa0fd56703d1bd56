/*
 * Shortcut overloads for IFactory.Create that supply the lifetime strategy and, when no
 * dependencies are given, a shared empty array. Cleanable components get a CleanupLifetimeStrategy
 * without a queue, so their unload actions run directly on CleanedUp.
 */
using System;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Composition.Lifetimes;

namespace Foundation.Sdk.Composition
{
	public static class FactoryExtensions
	{
		/// <summary>
		/// Shared by the parameterless overloads so no new empty array is allocated per call.
		/// </summary>
		private static readonly ExplicitDependency[] Dependencies = Array.Empty<ExplicitDependency>();

		public static T Create<T>(this IFactory<T> factory, params ExplicitDependency[] dependencies)
			where T : class, ICleanableComponent
		{
			Check.NotNull(factory, nameof(factory));
			return factory.Create(new CleanupLifetimeStrategy<T>(), dependencies);
		}

		public static T Create<T>(this IFactory<T> factory)
			where T : class, ICleanableComponent
		{
			Check.NotNull(factory, nameof(factory));
			return factory.Create(new CleanupLifetimeStrategy<T>(), Dependencies);
		}

		public static T CreateTransient<T>(this IFactory<T> factory)
			where T : class
		{
			Check.NotNull(factory, nameof(factory));
			return factory.Create(new NoneLifetimeStrategy<T>(), Dependencies);
		}

		private sealed class NoneLifetimeStrategy<TService> : ILifetimeStrategy<TService>
			where TService : class
		{
			/// <summary>
			/// Empty body: the unload action is discarded and never invoked, which suits instances
			/// that are not cleanable.
			/// </summary>
			public void RegisterUnloadAction(TService service, Func<Task> unloadActionFunc)
			{
			}
		}
	}
}
