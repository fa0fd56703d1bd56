/*
 * Wraps the native NetFilter SDK behind one shared, exported service. The constructor decides
 * once, from a feature flag, whether the SDK path is active, and builds the two event handlers
 * that forward native callbacks to the injected mediators. Initialize hands those handlers to the
 * loader, but only when the SDK is enabled. Every public operation first calls EnsureReady, which
 * throws when the SDK is disabled or the driver is reported unavailable, and then routes the
 * native call through NfInterop.NFCall. Only binding-rule changes are serialized, through a
 * private lock.
 */
using System;
using System.Composition;
using Foundation.Composition;
using Foundation.NetFilterSdk.Interop;
using Foundation.Annotations;
using Foundation.Firewall.Events;
using Foundation.Sdk.Features;

namespace Foundation.Firewall.NetFilter
{
    /// <summary>
    /// With System.Composition, Shared makes the container hand out a single instance for both
    /// exported interfaces, so the lock and flag below are common to all callers.
    /// </summary>
    [Shared]
    [Export(typeof(IContainerScopeService))]
    [Export(typeof(INetFilterSdkService))]
    internal sealed class NetFilterSdkService : IContainerScopeService, INetFilterSdkService
    {
        private readonly INetFilterLoader loader;
        private readonly INetFilterState netFilterState;
        private readonly NetFilterSdkEventHandler eventHandler;
        private readonly NetFilterSdkIPEventHandler ipEventHandler;
        /// <summary>
        /// Guards only the binding-rule calls; filtering-rule and post calls run without it.
        /// </summary>
        private readonly object sync;
        /// <summary>
        /// Assigned only in the constructor and never changed afterwards.
        /// </summary>
        private bool isSdkEnabled;
        
        [ImportingConstructor]
        public NetFilterSdkService(
            IFilteringThreadEventsInternal filteringEventsMediator,
            ITcpEventsInternal tcpEventsMediator,
            IUdpEventsInternal udpEventsMediator,
            IIPEventsInternal ipEventsMediator,
            INetFilterLoader loader,
            INetFilterState netFilterState,
            IFeatureManager featureManager)
        {
            Check.NotNull(filteringEventsMediator, nameof(filteringEventsMediator));
            Check.NotNull(tcpEventsMediator, nameof(tcpEventsMediator));
            Check.NotNull(udpEventsMediator, nameof(udpEventsMediator));
            Check.NotNull(ipEventsMediator, nameof(ipEventsMediator));
            Check.NotNull(loader, nameof(loader));
            Check.NotNull(netFilterState, nameof(netFilterState));
            Check.NotNull(featureManager, nameof(featureManager));
            this.loader = loader;
            this.netFilterState = netFilterState;
            this.eventHandler 
                = new NetFilterSdkEventHandler(this, filteringEventsMediator, tcpEventsMediator, udpEventsMediator);
            this.ipEventHandler 
                = new NetFilterSdkIPEventHandler(this, ipEventsMediator);
            this.sync = new object();
            // Turning on the legacy engine feature disables the SDK. The flag is read once, so a
            // later change in the feature manager does not affect this instance.
            this.isSdkEnabled = !featureManager.IsFeatureEnabled(NetFilterFeatures.EnableLegacyFilteringEngine);
        }

        public void Initialize()
        {
            if (this.isSdkEnabled)
            {
                // When disabled, the loader is never called, and every other public method throws
                // through EnsureReady.
                this.loader.Load(this.eventHandler, this.ipEventHandler);
            }
        }

        public void SetFilteringRules(NF_RULE_EX[] rules)
        {
            Check.NotNull(rules, nameof(rules));
            this.EnsureReady();
            // An empty array passes the null check and is handed to the native call as is.
            NfInterop.NFCall(() => NFAPI.nf_setRulesEx(rules));
        }

        public void DeleteFilteringRules()
        {
            this.EnsureReady();
            NfInterop.NFCall(() => NFAPI.nf_deleteRules());
        }

        public void SetBindingRules(NF_BINDING_RULE[] rules)
        {
            Check.NotNull(rules, nameof(rules));
            this.EnsureReady();
            // Existing binding rules are cleared first so the new array replaces rather than adds
            // to them; an empty array therefore just clears all binding rules. The lock spans the
            // delete and the adds, so another caller's rules cannot mix with these.
            lock (this.sync)
            {
                // DeleteBindingRules takes the same lock again; C# locks are re-entrant on one
                // thread, so this nested acquisition does not deadlock. EnsureReady therefore runs
                // twice.
                this.DeleteBindingRules();
                foreach (NF_BINDING_RULE rule in rules)
                {
                    // Each rule is added by its own native call. If NFCall throws on one rule, the
                    // earlier set is already deleted and the rules added so far stay in place.
                    NfInterop.NFCall(() => NFAPI.nf_addBindingRule(rule, 0));
                }
            }
        }

        public void DeleteBindingRules()
        {
            this.EnsureReady();
            lock (this.sync)
            {
                NfInterop.NFCall(() => NFAPI.nf_deleteBindingRules());
            }
        }

        public void CompleteTcpConnectRequest(ulong id, NF_TCP_CONN_INFO connectionInfo)
        {
            this.EnsureReady();
            // connectionInfo is a by-value copy, so anything the native call writes through ref
            // never reaches the caller's struct.
            NfInterop.NFCall(() => NFAPI.nf_completeTCPConnectRequest(id, ref connectionInfo));
        }

        public void CompleteUdpConnectRequest(ulong id, NF_UDP_CONN_REQUEST connectionInfo)
        {
            this.EnsureReady();
            NfInterop.NFCall(() => NFAPI.nf_completeUDPConnectRequest(id, ref connectionInfo));
        }

        public void TcpPostReceive(ulong id, IntPtr buffer, int length)
        {
            this.EnsureReady();
            // The buffer and length are passed straight through unchecked, so the caller must keep
            // the buffer valid for the call.
            NfInterop.NFCall(() => NFAPI.nf_tcpPostReceive(id, buffer, length));
        }

        public void TcpPostSend(ulong id, IntPtr buffer, int length)
        {
            this.EnsureReady();
            NfInterop.NFCall(() => NFAPI.nf_tcpPostSend(id, buffer, length));
        }

        public void UdpPostReceive(
            ulong id, IntPtr remoteAddress, IntPtr buffer, int length, IntPtr options)
        {
            this.EnsureReady();
            NfInterop.NFCall(() => NFAPI.nf_udpPostReceive(id, remoteAddress, buffer, length, options));
        }

        public void UdpPostSend(
            ulong id, IntPtr remoteAddress, IntPtr buffer, int length, IntPtr options)
        {
            this.EnsureReady();
            NfInterop.NFCall(() => NFAPI.nf_udpPostSend(id, remoteAddress, buffer, length, options));
        }

        public void IPPostReceive(IntPtr buffer, int length, NF_IP_PACKET_OPTIONS options)
        {
            this.EnsureReady();
            // As with the connect requests, options is a local copy, so native writes to it are
            // not returned to the caller.
            NfInterop.NFCall(() => NFAPI.nf_ipPostReceive(buffer, length, ref options));
        }

        public void IPPostSend(IntPtr buffer, int length, NF_IP_PACKET_OPTIONS options)
        {
            this.EnsureReady();
            NfInterop.NFCall(() => NFAPI.nf_ipPostSend(buffer, length, ref options));
        }

        private void EnsureReady()
        {
            // The disabled check comes first, so when the SDK is off the driver state is never
            // queried.
            if (!this.isSdkEnabled)
            {
                throw new InvalidOperationException(Resources.NetFilterSdkDisabledError);
            }

            if (!this.netFilterState.IsAvailable)
            {
                throw new InvalidOperationException(Resources.NetFilterDriverNotAvailableError);
            }
        }
    }
}
