/*
 * Hands out an observable stream chosen by a type parameter, which must be a Callback subtype.
 */
namespace Foundation.Rpc.Client {
    
    
    using Foundation.Common;
    using Foundation.Rpc;
    using System;
    
    
    public interface ICallbackObservable {
        
        System.IObservable<TCallback> GetObservable<TCallback>() where TCallback : Callback;
    }
}
