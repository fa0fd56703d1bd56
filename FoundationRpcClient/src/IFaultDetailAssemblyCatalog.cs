/*
 * Exposes a sequence of reflection assemblies as a catalog for fault details.
 */
namespace Foundation.Rpc.Client {
    using System.Collections.Generic;
    using System.Reflection;
    
    
    public interface IFaultDetailAssemblyCatalog {
        
        IEnumerable<Assembly> Assemblies { get; }
    }
}
