/*
 * Gives internal client code a callback channel type as a System.Type.
 */
namespace Foundation.Rpc.Client {
    
    
    using Foundation.Rpc;
    using System;
    
    
    internal interface ICallbackChannelTypeResolver {
        System.Type CallbackChannelType { get; }
    }
}
