/*
 * Holds the assembly sequence passed to the constructor and exposes it through Assemblies.
 */
using System.Collections.Generic;
using System.Reflection;
using Foundation.Annotations;

namespace Foundation.Rpc.Client
{
    /// <summary>
    /// Encapsulates assemblies as a fault detail catalog
    /// </summary>
    public sealed class FaultDetailAssemblyCatalog : IFaultDetailAssemblyCatalog
    {
        private readonly IEnumerable<Assembly> _assemblies;

        public FaultDetailAssemblyCatalog(IEnumerable<Assembly> assemblies)
        {
            Check.NotNull(assemblies, nameof(assemblies));

            // The reference is stored, not copied, so a lazy or mutable sequence is read again
            // each time Assemblies is enumerated.
            _assemblies = assemblies;
        }

        public IEnumerable<Assembly> Assemblies => _assemblies;
    }
}
