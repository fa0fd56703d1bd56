/*
 * An internal-only contract that exposes a Disposing event to client code.
 */
namespace Foundation.Rpc.Client.Internal {
    
    
    using System;
    
    
    internal interface IServiceCommunicationInternal {
        
        event EventHandler Disposing;
    }
}
