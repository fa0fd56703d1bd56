/*
 * Sets an exception against a single callback type, chosen by the type parameter.
 */
namespace Foundation.Rpc.Client {
    
    
    using Foundation.Rpc;
    using System;
    
    
    public interface ICallbackObservableError {
        
        void SetError<T>(Exception exception) where T : Callback;
    }
}
