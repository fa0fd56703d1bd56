/*
 * Internal code uses this interface to get an IChannel through GetChannel.
 */
namespace Foundation.Rpc.Client.Internal {
    
    
    using Foundation.Rpc;
    
    
    internal interface IEstablishedChannelProvider {
        
        IChannel GetChannel();
    }
}
