using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using Foundation.Annotations;
using Foundation.Composition;
using NLog;

namespace Foundation.Sdk.Composition
{
    /// <summary>
    /// Represents a service component that is lazily registered and resolved.
    /// </summary>
    public abstract class ServiceComponent : ICompositionComponent
    {
        /// <summary>
        /// Logs all <see cref="ServiceComponent"/> activities to this instance.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Registers types defined in all plugin assemblies.
        /// </summary>
        /// <param name="registrar">The registrar to use to register installed types.</param>
        public void Register(ICompositionRegistrar registrar)
        {
            // Validated before the resolver is attached, so a null registrar never leaves the
            // handler subscribed on the domain.
            Check.NotNull(registrar, nameof(registrar));

            //
            // This is necessary because System.Runtime.Loader.AssemblyLoadContext is not available in
            // the .NET Framework, thus we do not have control over where store assemblies as they are
            // loaded, thus we must call ReflectionOnlyLoadFrom below.  In order for this to work, we
            // need some type of DLL resolver set up when we try to ReflectionOnlyLoad, however, we
            // don't want to auto-resolve everything else, so within the loading block, we turn this
            // event on.
            //
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += ReflectionOnlyAssemblyResolve;
            // Any failure aborts the whole scan: later files and patterns are not visited, and
            // components registered before the failure stay registered.
            try
            {
                // Files are searched only in the directory of this component's own assembly, one
                // pattern at a time; a file matching two patterns is loaded and its components
                // registered twice.
                foreach (string searchPattern in EnumeratePluginAssembliesSearchPattern())
                    foreach (string assemblyFile in Directory.EnumerateFiles(Path.GetDirectoryName(new Uri(GetType().Assembly.CodeBase).LocalPath), searchPattern, SearchOption.TopDirectoryOnly))
                    {
                        // The reflection-only load lets types be inspected without running code;
                        // the matching type is then loaded for execution by name through
                        // Assembly.Load before it is instantiated, which requires a public
                        // parameterless constructor.
                        Assembly pluginAssembly = Assembly.ReflectionOnlyLoadFrom(assemblyFile);
                        // Matching is by simple interface name, because reflection-only types
                        // cannot be compared to the executable ICompositionComponent type by
                        // identity.
                        foreach (Type pluginType in pluginAssembly.GetExportedTypes())
                            if (!pluginType.IsAbstract && !pluginType.IsInterface && pluginType.GetInterface("ICompositionComponent") != null)
                                ((ICompositionComponent)Activator.CreateInstance(Assembly.Load(pluginAssembly.GetName()).GetType(pluginType.FullName))).Register(registrar);
                    }
            }
            catch (Exception ex)
            {
                // Logged here with the concrete component type, then rethrown unchanged so callers
                // still see the original failure.
                Logger.Error(ex, "Failed to load installation components.  {0}", GetType());
                throw;
            }
            finally
            {
                // Always detached, even on failure, so dependency resolution outside the scan is
                // not redirected to reflection-only loading.
                AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve -= ReflectionOnlyAssemblyResolve;
            }

            //
            // Let us know that we are done.
            //
            OnRegister(registrar);
        }

        /// <summary>
        /// Allow derived types to hook into the moment of registration of the component.
        /// </summary>
        protected virtual void OnRegister(ICompositionRegistrar registrar)
        {
            //
            // It is optional for derived types to implement this method.  As such, we don't want to declare it as
            // abstract...
            //
        }

        /// <summary>
        /// Needed if we ever want to reflection load anything.  This means that we need to load things like System
        /// which may be inconvenient, but that is what happens when you try to load assemblies that you think contain
        /// classes that implement interfaces that are in a library that is not in the same path as some launcher in
        /// the first place.
        /// </summary>
        internal static Assembly ReflectionOnlyAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Runs for every dependency the reflection-only load needs, including framework
            // assemblies.
            Logger.Trace("Loader conflict resolution was asked to load assembly {0} from {1}", args.RequestingAssembly, args.Name);
            try
            {
                // Resolves by display name only; a dependency that is not found by name fails the
                // whole registration.
                return Assembly.ReflectionOnlyLoad(args.Name);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to load installation assembly.  {0}", args.Name);
                throw;
            }
        }

        /// <summary>
        /// Returns the search pattern for searching for plugin assemblies implementing this interface.
        /// </summary>
        /// <returns>Returns the search pattern for searching for plugin assemblies implementing this interface.</returns>
        protected abstract IEnumerable<string> EnumeratePluginAssembliesSearchPattern();
    }
}
