/*
 * Raises an event whose payload is a Callback value.
 */
namespace Foundation.Rpc.Client {
    
    
    using Foundation.Common;
    using Foundation.Rpc;
    
    
    public interface ICallbackRecipient {
        
        event ValueEventHandler<Callback> CallbackReceived;
    }
}
