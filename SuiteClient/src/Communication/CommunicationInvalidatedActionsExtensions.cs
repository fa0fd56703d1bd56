using System;
using System.Threading.Tasks;
using Foundation.Annotations;
using Suite.Common.Communication;

namespace Suite.Client.Communication
{
    public static class CommunicationInvalidatedActionsExtensions
    {
        /// <summary>
        /// Registers an action run whenever the service's root component becomes available again;
        /// disposing the returned handle unregisters it.
        /// </summary>
        public static IDisposable RegisterRootAction(this ICommunicationInvalidatedActions communicationInvalidatedActions, Func<Task> invalidateAsyncFunc)
        {
            Check.NotNull(communicationInvalidatedActions, nameof(communicationInvalidatedActions));

            return communicationInvalidatedActions.RegisterAction(RootCommunication.ComponentName, invalidateAsyncFunc);
        }
    }
}
