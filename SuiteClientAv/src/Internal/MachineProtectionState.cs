/*
 * Tracks whether the service reports a completed full scan on this machine. Initialize registers
 * the refresh method through RegisterAvAction, and the returned registration is held in a
 * disposable bag. Dispose disposes the bag, which releases that registration. FullScanCompleted
 * stays false until a query succeeds, and it raises no change notification when it changes.
 */
using System;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Rpc.Client;
using Suite.Client.Av.Communication;
using Suite.Client.Communication;
using Suite.Common.Av.Communication.Queries;

namespace Suite.Client.Av.Internal
{
    internal sealed class MachineProtectionState : IMachineProtectionState, IInitializable, IDisposable
    {
        private readonly IServiceManagement m_ServiceManagement;
        private readonly ICommunicationInvalidatedActions m_CommunicationInvalidatedActions;
        private readonly DisposableBag m_DisposableBag;
        private bool m_FullScanCompleted;

        public MachineProtectionState(IServiceManagement serviceManagement,
                                      ICommunicationInvalidatedActions communicationInvalidatedActions)
        {
            // The bag holds the registration made in Initialize, so Dispose can undo it.
            m_DisposableBag = new DisposableBag(1);

            Check.NotNull(serviceManagement, nameof(serviceManagement));
            Check.NotNull(communicationInvalidatedActions, nameof(communicationInvalidatedActions));

            m_ServiceManagement = serviceManagement;
            m_CommunicationInvalidatedActions = communicationInvalidatedActions;
        }

        public bool FullScanCompleted
        {
            get => m_FullScanCompleted;
            private set => m_FullScanCompleted = value;
        }

        public void Initialize()
        {
            m_DisposableBag.Add(m_CommunicationInvalidatedActions.RegisterAvAction(UpdateMachineProtectionStateAsync));
        }

        public void Dispose()
        {
            m_DisposableBag.Dispose();
        }

        private async Task UpdateMachineProtectionStateAsync()
        {
            // Service communication failures are swallowed, so the previous value stays in place.
            // Any other exception reaches whoever invokes the registered action.
            try
            {
                var response = await m_ServiceManagement.RequestAsync(new MachineProtectionStateQuery())
                                                        .ConfigureAwait(false);
                // This is true when the service returns any last full scan time. A null time means
                // no full scan has been recorded.
                FullScanCompleted = response.LastFullScanTime.HasValue;
            }
            catch (ServiceCommunicationException)
            {
                // ignore
            }
        }
    }
}
