/*
 * Lets callers ask asynchronously whether a named component is available, and signals through an
 * event when the set of components changes.
 */
namespace Foundation.Rpc.Client.Communication {
    
    
    using System;
    using System.Threading.Tasks;
    
    
    public interface ICommandQueryHandlerComponentAvailability {
        
        event EventHandler ComponentsChanged;
        
        Task<bool> HasComponentAsync(string componentName);
    }
}
