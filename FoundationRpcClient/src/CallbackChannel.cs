using System.ServiceModel;
using Foundation.Annotations;
using Foundation.Common;

namespace Foundation.Rpc.Client
{
    /// <summary>
    /// The client end of the service's callback contract: raises every callback the service pushes.
    /// </summary>
    /// <remarks>
    /// Callbacks are handled as they arrive, off any synchronization context, so a push never
    /// waits on a call the client has in progress.
    /// </remarks>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class CallbackChannel : ICallbackChannel, ICallbackRecipient, ICallbackEvents
    {
        public event ValueEventHandler<Callback>? CallbackReceived;

        public void SendCallback(Callback callback)
        {
            Check.NotNull(callback, nameof(callback));

            CallbackReceived?.Invoke(this, new ValueEventArgs<Callback>(callback));
        }
    }
}
