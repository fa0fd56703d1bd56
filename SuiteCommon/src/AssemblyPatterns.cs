using System.Collections.Generic;

namespace Suite.Common
{
    /// <summary>
    /// File names of the program's assemblies that carry extension components, for the reflection
    /// scans of the client and the service (all of them lie beside the program).
    /// </summary>
    public static class AssemblyPatterns
    {
        /// <summary>
        /// The assemblies whose components register the types that cross the RPC channel.
        /// </summary>
        public static IEnumerable<string> EnumerateTransportAssemblyPatterns()
        {
            yield return "Foundation.dll";
            yield return "Suite.Common.dll";
            yield return "Suite.Service.*.dll";
        }

        /// <summary>
        /// The service's plugin assemblies, which add their feature toggle catalogs.
        /// </summary>
        public static IEnumerable<string> EnumerateServiceFeatureToggleAssemblyPatterns()
        {
            yield return "Suite.Service.*.dll";
        }

        /// <summary>
        /// The client's assemblies, whose plugins add their feature toggle catalogs.
        /// </summary>
        public static IEnumerable<string> EnumerateClientFeatureToggleAssemblyPatterns()
        {
            yield return "Suite.Client.*.dll";
        }
    }
}
