/*
 * Scans the assembly of the concrete subclass for command handlers, query handlers and callback
 * services, then registers them with the composition registrar. Register records the command and
 * query handler types in a HandlerComponentConfig under the subclass's ComponentName. It also
 * appends a container-scope service whose Initialize call is forwarded to the singleton
 * HandlerComponentInitializer. That initializer resolves each recorded handler type and registers
 * the instances with the command and query catalogs. It registers the component name with
 * CommandQueryComponentRegistry and keeps the returned handles so that Dispose can dispose them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Common.Extensions;
using Foundation.Rpc.Server.Internal;

namespace Foundation.Rpc.Server
{
	public abstract class CommandQueryHandlersComponent : ICompositionComponent
	{
		/// <summary>
		/// Key for the handler set: a config whose name the registry already reports as registered
		/// is skipped during Initialize.
		/// </summary>
		protected abstract string ComponentName { get; }

		public void Register(ICompositionRegistrar registrar)
		{
			Check.NotNull(registrar, "registrar");
			// GetHandlerTypes scans GetType().Assembly, which is the derived component's assembly,
			// so each subclass picks up handlers from its own assembly.
			Type[] commandHandlerTypes = GetHandlerTypes<ICommandHandler>();
			Type[] queryHandlerTypes = GetHandlerTypes<IQueryHandler>();
			Type[] callbackServiceTypes = GetHandlerTypes<ICallbackService>();

			// Each handler is registered under its own concrete type, so the initializer can later
			// resolve it by that Type through IServiceRegistry.GetInstance.
			foreach (Type type in commandHandlerTypes.Concat(queryHandlerTypes))
			{
				registrar.RegisterSingleton(type, type, false);
			}
			// Callback services go only into the IContainerScopeService collection and are not
			// recorded in the config.
			foreach (Type serviceType in callbackServiceTypes)
			{
				registrar.AppendToSingletonCollection<IContainerScopeService>(serviceType, false, true);
			}

			registrar.AppendToSingletonCollection(new HandlerComponentConfig(ComponentName, commandHandlerTypes, queryHandlerTypes), true, true);
			registrar.RegisterSingleton<HandlerComponentInitializer>(false);
			// Appending this service to the scope-service collection is what causes
			// HandlerComponentInitializer.Initialize to run.
			registrar.AppendToSingletonCollection<IContainerScopeService, HandlerComponentInitializerContainerService>(true, true);
			// Runs after all base registrations, so overrides can add to them.
			OnRegister(registrar);
		}

		protected virtual void OnRegister(ICompositionRegistrar registrar)
		{
		}

		/// <summary>
		/// Only concrete classes assignable to T are kept; a class implementing both handler
		/// interfaces ends up in both arrays.
		/// </summary>
		private Type[] GetHandlerTypes<T>()
		{
			return LoadableTypes.Of(GetType().Assembly)
				.Where(type => type.IsAssignableTo(typeof(T)) && type.IsClass && !type.IsAbstract)
				.ToArray();
		}

		private sealed record HandlerComponentConfig
		{
			private readonly string _componentName;
			private readonly IReadOnlyCollection<Type> _commandHandlerTypes;
			private readonly IReadOnlyCollection<Type> _queryHandlerTypes;

			public HandlerComponentConfig(string componentName, IReadOnlyCollection<Type> commandHandlerTypes, IReadOnlyCollection<Type> queryHandlerTypes)
			{
				_componentName = componentName;
				_commandHandlerTypes = commandHandlerTypes;
				_queryHandlerTypes = queryHandlerTypes;
			}

			public string ComponentName { get { return _componentName; } }
			public IReadOnlyCollection<Type> CommandHandlerTypes { get { return _commandHandlerTypes; } }
			public IReadOnlyCollection<Type> QueryHandlerTypes { get { return _queryHandlerTypes; } }
		}

		private sealed class HandlerComponentInitializerContainerService : IContainerScopeService
		{
			private readonly HandlerComponentInitializer _initializer;

			public HandlerComponentInitializerContainerService(HandlerComponentInitializer initializer)
			{
				_initializer = initializer;
			}

			public void Initialize()
			{
				_initializer.Initialize();
			}
		}

		private sealed class HandlerComponentInitializer : IInitializable, IDisposable
		{
			private readonly ICommandHandlerCatalog CommandHandlerCatalog;
			private readonly IQueryHandlerCatalog QueryHandlerCatalog;
			private readonly IEnumerable<HandlerComponentConfig> HandlerComponentConfigs;
			private readonly IServiceRegistry ServiceRegistry;
			private readonly CommandQueryComponentRegistry ComponentRegistry;
			private readonly List<IDisposable> Disposables;

			public HandlerComponentInitializer(
				ICommandHandlerCatalog commandHandlerCatalog,
				IQueryHandlerCatalog queryHandlerCatalog,
				IEnumerable<HandlerComponentConfig> handlerComponentConfigs,
				IServiceRegistry serviceRegistry,
				CommandQueryComponentRegistry commandQueryComponentRegistry)
			{
				CommandHandlerCatalog = commandHandlerCatalog;
				QueryHandlerCatalog = queryHandlerCatalog;
				HandlerComponentConfigs = handlerComponentConfigs;
				ServiceRegistry = serviceRegistry;
				ComponentRegistry = commandQueryComponentRegistry;
				Disposables = new List<IDisposable>();
			}

			public void Initialize()
			{
				// Where is evaluated lazily, so each config's name is checked after earlier
				// iterations have registered theirs.
				foreach (HandlerComponentConfig handlerComponentConfig in HandlerComponentConfigs.Where((HandlerComponentConfig config) => !ComponentRegistry.IsRegistered(config.ComponentName)))
				{
					// Cast throws InvalidCastException if a resolved instance is not an
					// ICommandHandler.
					IReadOnlyCollection<ICommandHandler> commandHandlers = handlerComponentConfig.CommandHandlerTypes.Select((Type handlerType) => ServiceRegistry.GetInstance(handlerType)).Cast<ICommandHandler>().ToReadOnlyCollection(handlerComponentConfig.CommandHandlerTypes.Count);
					IReadOnlyCollection<IQueryHandler> queryHandlers = handlerComponentConfig.QueryHandlerTypes.Select((Type handlerType) => ServiceRegistry.GetInstance(handlerType)).Cast<IQueryHandler>().ToReadOnlyCollection(handlerComponentConfig.QueryHandlerTypes.Count);

					Disposables.Add(CommandHandlerCatalog.Register(commandHandlers));
					Disposables.Add(QueryHandlerCatalog.Register(queryHandlers));
					Disposables.Add(ComponentRegistry.Register(handlerComponentConfig.ComponentName));
				}
			}

			public void Dispose()
			{
				// Handles are disposed in the order they were added: commands, queries, then the
				// component name, per config.
				Disposables.ForEach(static (IDisposable disposable) => disposable.Dispose());
			}
		}
	}
}
