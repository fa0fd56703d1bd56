/*
 * Builds and tears down a module's composition containers and hands out its root object.
 * LoadAsync, under an async lock, builds an isolated container from IsolatedComponents through the
 * compositor and a child container under the parent's composition node that holds behavior
 * bootstrap components, Components and the module itself. Behaviors then run their load hooks, the
 * root is resolved, and the lifetime strategy is given UnloadAsync to run for that root.
 * UnloadAsync takes the same lock, runs behavior unload hooks, disposes both containers, calls
 * OnDestroy on each behavior and clears both flags so the module can load again.
 */
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Diagnostics;
using Foundation.Composition;
using Foundation.Composition.Lifetimes;
using Foundation.Logging;
using Nito.AsyncEx;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Foundation.Sdk.Composition.Modularity
{
	public abstract class LoadableModule<TRoot>
		: IApplicationModule, IApplicationModuleInfo, ILoadableApplicationModule<TRoot>, ILoadableApplicationModule where TRoot : class
	{
		private readonly Microsoft.Extensions.Logging.ILogger _logger;
		private readonly IApplicationModule _parent;
		private readonly IModuleBehavior[] _behaviors;
		private readonly IModuleServiceLocator _moduleServiceLocator;
		private readonly ICompositor _compositor;
		/// <summary>
		/// Shared by LoadAsync and UnloadAsync, so a load and an unload never interleave on the
		/// container fields and flags.
		/// </summary>
		private readonly AsyncLock _asyncLock = new AsyncLock();
		private ICompositionContainer? _compositionContainer;
		private ICompositionContainer? _moduleCompositionContainer;
		private bool _isLoaded;
		/// <summary>
		/// Set as soon as both containers are built, while _isLoaded is set only after the root is
		/// resolved and registered; a load that fails in between leaves CompositionNode readable
		/// but IsLoaded false, so a retry passes EnsureNotLoaded and builds new containers.
		/// </summary>
		private bool _isInitialized;

		public IApplicationModule Parent => _parent;

		public ICompositionNode CompositionNode
		{
			get
			{
				// Throws until LoadAsync has built the containers, and again after a completed
				// unload.
				EnsureInitialized();
				return _compositionContainer!;
			}
		}

		public bool IsLoaded => _isLoaded;

		protected internal LoadableModule(
			Microsoft.Extensions.Logging.ILogger<LoadableModule<TRoot>> logger,
			IApplicationModule parent,
			IModuleServiceLocator moduleServiceLocator,
			ICompositor compositor,
			params IModuleBehavior[] behaviors)
		{
			Check.NotNull(logger, nameof(logger));
			Check.NotNull(parent, nameof(parent));
			Check.NotNull(moduleServiceLocator, nameof(moduleServiceLocator));
			Check.NotNull(compositor, nameof(compositor));
			Check.NotNull(behaviors, nameof(behaviors));

			_logger = logger;
			_parent = parent;
			_behaviors = behaviors;
			_moduleServiceLocator = moduleServiceLocator;
			_compositor = compositor;
		}

		/// <summary>
		/// The form without a locator and compositor: services are looked up through the parent's
		/// locator, and the compositor is the one of the nearest loaded ancestor.
		/// </summary>
		protected internal LoadableModule(
			Microsoft.Extensions.Logging.ILogger<LoadableModule<TRoot>> logger,
			IApplicationModule parent,
			params IModuleBehavior[] behaviors)
			: this(logger, parent, new ModuleServiceLocator(parent, Array.Empty<IModuleServiceLocator>()), ResolveCompositor(Check.NotNull(parent, nameof(parent))), behaviors)
		{
		}

		public abstract string Name { get; }

		public TService GetService<TService>() where TService : class
		{
			if (!_moduleServiceLocator.TryGetService<TService>(out var service))
				throw new InvalidOperationException("Failed to locate module service of type '" + typeof(TService).Name + "'.");
			return service!;
		}

		public async Task<TRoot> LoadAsync()
		{
			using (await _asyncLock.LockAsync().ConfigureAwait(false))
			{
				_logger.Info("Loading module '{Name}'...", Name);

				try
				{
					EnsureNotLoaded();
					// The isolated container is built with validation and module scope service
					// initialization turned off.
					_moduleCompositionContainer = _compositor
						.Create("Module: " + Name + " (isolated)")
						.AddComponents(IsolatedComponents)
						.WithOptions(new CompositionContainerOptionsBuilder
						{
							ValidateOnBuild = false,
							InitializeModuleScopeServices = false
						})
						.Build();

					// Components are added in this order: one bootstrap component per behavior,
					// then Components, then this module registered as IApplicationModule.
					_compositionContainer = _parent.CompositionNode.CreateChild(Name)
						.AddComponents(_behaviors.Select(LoadBehaviorCompositionComponent))
						.AddComponents(Components)
						.AddComponent(CompositionComponent.Create(RegisterModuleInstance))
						.WithOptions(new CompositionContainerOptionsBuilder { ValidateOnBuild = false })
						.Build();

					// Set before the behavior hooks run, so CompositionNode is readable from here
					// on, during those hooks included.
					_isInitialized = true;

					// All behaviors' load hooks run concurrently; the first failure surfaces here
					// and goes to the catch below.
					await Task.WhenAll(_behaviors.Select(behavior => behavior.OnLoadAsync(this, _compositionContainer, _moduleCompositionContainer))).ConfigureAwait(false);

					var lifetimeStrategy = CreateLifetimeStrategy(_compositionContainer);
					var root = _compositionContainer.GetInstance<TRoot>();

					// The lifetime strategy is handed UnloadAsync for this root; UnloadAsync is
					// private, so this is its only caller in this class.
					lifetimeStrategy.RegisterUnloadAction(root, UnloadAsync);

					_isLoaded = true;

					_logger.Info("Module '{Name}' load completed.", Name);
					return root;
				}
				catch (Exception ex)
				{
					_logger.Error(ex, "Module '{Name}' load failed.", Name);
					ExceptionPolicy.ReportException(ex);
					throw;
				}
			}
		}

		protected virtual IEnumerable<ICompositionComponent> IsolatedComponents => Components;
		protected abstract IEnumerable<ICompositionComponent> Components { get; }
		protected abstract ILifetimeStrategy<TRoot> CreateLifetimeStrategy(IServiceRegistry serviceRegistry);

		private static ICompositor ResolveCompositor(IApplicationModule module)
		{
			// Skips loadable ancestors that are not loaded. Example: if the parent is an unloaded
			// loadable module and the grandparent is loaded, the compositor comes from the
			// grandparent's composition node.
			if (module is ILoadableApplicationModule loadableModule && !loadableModule.IsLoaded)
				return ResolveCompositor(loadableModule.Parent!);

			// Assumes the node found here implements IServiceRegistry; otherwise the cast throws.
			return ((IServiceRegistry)module.CompositionNode).GetInstance<ICompositor>();
		}

		private void EnsureLoaded()
		{
			if (!_isLoaded)
				throw new InvalidOperationException("The composition container can not be built as this module is not loaded yet.");
		}

		private void EnsureNotLoaded()
		{
			if (_isLoaded)
				throw new InvalidOperationException("Module is already loaded.");
		}

		private void EnsureInitialized()
		{
			if (!_isInitialized)
				throw new InvalidOperationException("Module has not been loaded yet.");
		}

		private async Task UnloadAsync()
		{
			using (await _asyncLock.LockAsync().ConfigureAwait(false))
			{
				_logger.Info("Unloading module '{Name}'...", Name);

				try
				{
					EnsureLoaded();
					await Task.WhenAll(_behaviors.Select(behavior => behavior.OnUnloadAsync())).ConfigureAwait(false);
					// The module's child container is disposed before the isolated one, and
					// behaviors are destroyed only after both are disposed.
					await ((IAsyncDisposable)_compositionContainer!).DisposeAsync().ConfigureAwait(false);
					await ((IAsyncDisposable)_moduleCompositionContainer!).DisposeAsync().ConfigureAwait(false);
					foreach (var behavior in _behaviors)
						behavior.OnDestroy();
					// Reached only if every step above succeeded; a failure leaves both flags set,
					// so the module still counts as loaded.
					_isInitialized = false;
					_isLoaded = false;

					_logger.Info("Module '{Name}' unload completed.", Name);
				}
				catch (Exception ex)
				{
					_logger.Error(ex, "Module '{Name}' unload failed.", Name);
					ExceptionPolicy.ReportException(ex);
					throw;
				}
			}
		}

		private ICompositionComponent LoadBehaviorCompositionComponent(IModuleBehavior behavior)
		{
			// The bootstrap callback gets the parent's node, since the module's own container is
			// still being built when it runs.
			return CompositionComponent
				.Create(registrar => behavior.OnBootstrap(registrar, _parent.CompositionNode));
		}

		private void RegisterModuleInstance(ICompositionRegistrar registrar)
		{
			registrar.RegisterInstance<IApplicationModule>(this, true);
		}
	}
}
