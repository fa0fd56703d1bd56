/*
 * Converts in both directions between ServiceFaultException and Fault, using the bool-returning
 * Try pattern with out parameters.
 */
namespace Foundation.Rpc.Client {
    using Foundation.Rpc;
    using System.Diagnostics.CodeAnalysis;
    
    
    public interface IFaultDetailExtractor {
        
        bool TryExtractFault(
                    ServiceFaultException serviceFaultException, 
                    out Fault fault);
        
        /// <summary>
        /// The reverse of TryExtractFault: it builds an exception from a Fault.
        /// </summary>
        bool TryCreateException(Fault fault, out ServiceFaultException exception);
    }
}
