using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Foundation.Composition;
using HarmonyLib;
using NLog;

namespace Foundation.DisposeTracing.Harmony
{
    /// <summary>
    /// Patches the Dispose method of each concrete class that implements <see cref="IDisposable"/>
    /// in this library and in the loaded assemblies that reference it, so every call is logged at
    /// Trace level with its stack. The patches are removed when the container is disposed.
    /// </summary>
    internal sealed class DisposeTracer : IContainerScopeService, IDisposable
    {
        /// <summary>
        /// Dispose unpatches by this id, so patches made under other Harmony ids stay in place.
        /// </summary>
        private const string HarmonyId = "Foundation.DisposeTracing";

        private static readonly ILogger Log = LogManager.GetCurrentClassLogger();

        private readonly HarmonyLib.Harmony _harmony = new HarmonyLib.Harmony(HarmonyId);

        public void Initialize()
        {
            // TraceDispose is private static, hence Static | NonPublic. It runs as a prefix before
            // each patched Dispose.
            var prefix = new HarmonyMethod(typeof(DisposeTracer).GetMethod(nameof(TraceDispose), BindingFlags.Static | BindingFlags.NonPublic));
            var library = typeof(DisposeTracer).Assembly;
            var libraryName = library.GetName().Name;

            // Only assemblies already loaded when Initialize runs are scanned. An assembly loaded
            // later is never patched.
            var assemblies = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == library || a.GetReferencedAssemblies().Any(r => r.Name == libraryName));

            foreach (var type in assemblies.SelectMany(GetLoadableTypes))
            {
                // Only concrete, closed, disposable classes are considered.
                if (!type.IsClass || type.IsAbstract || type.ContainsGenericParameters || !typeof(IDisposable).IsAssignableFrom(type))
                {
                    continue;
                }

                // DeclaredOnly with a public parameterless signature finds neither an explicit
                // IDisposable.Dispose nor one that is only inherited.
                var dispose = type.GetMethod(nameof(IDisposable.Dispose), BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                // A method without a body cannot be patched.
                if (dispose == null || dispose.GetMethodBody() == null)
                {
                    continue;
                }

                // A failed patch is logged and skipped, so the remaining types are still traced.
                try
                {
                    _harmony.Patch(dispose, prefix);
                }
                catch (Exception ex)
                {
                    Log.Warn(ex, "Dispose of {0} cannot be traced.", type);
                }
            }
        }

        public void Dispose()
        {
            _harmony.UnpatchAll(HarmonyId);
        }

        /// <summary>
        /// Harmony passes the disposed object as __instance. A void prefix always lets the original
        /// Dispose run.
        /// </summary>
        private static void TraceDispose(object __instance)
        {
            // Skipping one frame leaves this prefix out of the logged stack.
            Log.Trace("Disposing {0}{1}{2}", __instance.GetType(), Environment.NewLine, new StackTrace(1, false));
        }

        /// <summary>
        /// A partly loadable assembly still yields the types that did load. The failed ones come
        /// back as null entries and are dropped.
        /// </summary>
        private static Type[] GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null).ToArray()!;
            }
        }
    }
}
