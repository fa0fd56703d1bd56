/*
 * Registers an invalidation callback on the shared communication-invalidated actions under the AV
 * component's name, and returns the disposable that RegisterAction gives back.
 */
using System;
using System.Threading.Tasks;
using Foundation.Annotations;
using Suite.Client.Communication;
using Suite.Common.Av.Communication;

namespace Suite.Client.Av.Communication
{
    public static class AvCommunicationInvalidatedActionsExtensions
    {
        public static IDisposable RegisterAvAction(
            [NotNull] this ICommunicationInvalidatedActions communicationInvalidatedActions,
            [NotNull] Func<Task> invalidateAsyncFunc)
        {
            // An extension method can be called on a null receiver, so the receiver is checked
            // before it is used.
            Check.NotNull(communicationInvalidatedActions, nameof(communicationInvalidatedActions));
            return communicationInvalidatedActions.RegisterAction(AvCommunication.ComponentName, invalidateAsyncFunc);
        }
    }
}
