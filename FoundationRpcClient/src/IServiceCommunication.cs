/*
 * Describes connection state to callers: one event when communication is established and one when
 * it drops, with DropEventArgs for the drop.
 */
namespace Foundation.Rpc.Client {
    
    
    using System;
    using System.Diagnostics.CodeAnalysis;
    
    
    public interface IServiceCommunication {
        
        event EventHandler Establish;
        
        event EventHandler<DropEventArgs> Drop;
        
        [SuppressMessage("ReSharper", "UnusedMemberInSuper.Global")]
        [SuppressMessage("ReSharper", "MemberCanBeProtected.Global")]
        bool IsEstablished { get; }
    }
}
