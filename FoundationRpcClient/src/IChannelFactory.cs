/*
 * Creates an IChannel from a callback channel instance and separately reports a channel type.
 */
namespace Foundation.Rpc.Client {
    
    
    using Foundation.Rpc;
    using System;
    
    
    public interface IChannelFactory {
        
        IChannel Create(ICallbackChannel callbackInstance);
        
        Type GetChannelType();
    }
}
