// Stand-in for the NetFilter SDK's driver API (NFAPI). No driver is loaded and no traffic is seen:
// it keeps the event handlers, filtering rules and binding rules it is given, reports them back
// (IsInitialized, Rules, BindingRules), and refuses to complete or post for connections and packets
// it never indicated.
using System;
using System.Collections.Generic;

namespace Foundation.NetFilterSdk.Interop
{
    public static class NFAPI
    {
        private static readonly object Sync = new object();
        private static NF_EventHandler eventHandler;
        private static NF_IPEventHandler ipEventHandler;
        private static NF_RULE_EX[] rules = Array.Empty<NF_RULE_EX>();
        private static readonly List<NF_BINDING_RULE> bindingRules = new List<NF_BINDING_RULE>();

        /// <summary>
        /// Stand-in report: true between nf_init and nf_free.
        /// </summary>
        public static bool IsInitialized
        {
            get { lock (Sync) { return eventHandler != null; } }
        }

        /// <summary>
        /// Stand-in report: the filtering rules in force, in order.
        /// </summary>
        public static NF_RULE_EX[] Rules
        {
            get { lock (Sync) { return (NF_RULE_EX[])rules.Clone(); } }
        }

        /// <summary>
        /// Stand-in report: the binding rules in force, in order.
        /// </summary>
        public static NF_BINDING_RULE[] BindingRules
        {
            get { lock (Sync) { return bindingRules.ToArray(); } }
        }

        public static NF_STATUS nf_init(string driverName, NF_EventHandler pHandler)
        {
            if (string.IsNullOrEmpty(driverName) || pHandler == null)
            {
                return NF_STATUS.NF_STATUS_FAIL;
            }

            lock (Sync)
            {
                eventHandler = pHandler;
                return NF_STATUS.NF_STATUS_SUCCESS;
            }
        }

        public static void nf_free()
        {
            lock (Sync)
            {
                eventHandler = null;
                ipEventHandler = null;
                rules = Array.Empty<NF_RULE_EX>();
                bindingRules.Clear();
            }
        }

        public static NF_STATUS nf_setIPEventHandler(NF_IPEventHandler pHandler)
        {
            lock (Sync)
            {
                if (eventHandler == null)
                {
                    return NF_STATUS.NF_STATUS_NOT_INITIALIZED;
                }

                ipEventHandler = pHandler;
                return NF_STATUS.NF_STATUS_SUCCESS;
            }
        }

        /// <summary>
        /// Replaces the filtering rules in force.
        /// </summary>
        public static NF_STATUS nf_setRulesEx(NF_RULE_EX[] pRules)
        {
            if (pRules == null)
            {
                return NF_STATUS.NF_STATUS_FAIL;
            }

            lock (Sync)
            {
                if (eventHandler == null)
                {
                    return NF_STATUS.NF_STATUS_NOT_INITIALIZED;
                }

                rules = (NF_RULE_EX[])pRules.Clone();
                return NF_STATUS.NF_STATUS_SUCCESS;
            }
        }

        public static NF_STATUS nf_deleteRules()
        {
            lock (Sync)
            {
                if (eventHandler == null)
                {
                    return NF_STATUS.NF_STATUS_NOT_INITIALIZED;
                }

                rules = Array.Empty<NF_RULE_EX>();
                return NF_STATUS.NF_STATUS_SUCCESS;
            }
        }

        /// <summary>
        /// Adds a binding rule at the head of the list (toHead not zero) or at its end.
        /// </summary>
        public static NF_STATUS nf_addBindingRule(NF_BINDING_RULE pRule, int toHead)
        {
            lock (Sync)
            {
                if (eventHandler == null)
                {
                    return NF_STATUS.NF_STATUS_NOT_INITIALIZED;
                }

                if (toHead != 0)
                {
                    bindingRules.Insert(0, pRule);
                }
                else
                {
                    bindingRules.Add(pRule);
                }

                return NF_STATUS.NF_STATUS_SUCCESS;
            }
        }

        public static NF_STATUS nf_deleteBindingRules()
        {
            lock (Sync)
            {
                if (eventHandler == null)
                {
                    return NF_STATUS.NF_STATUS_NOT_INITIALIZED;
                }

                bindingRules.Clear();
                return NF_STATUS.NF_STATUS_SUCCESS;
            }
        }

        public static NF_STATUS nf_completeTCPConnectRequest(ulong id, ref NF_TCP_CONN_INFO pConnInfo) => UnknownEndpoint();

        public static NF_STATUS nf_completeUDPConnectRequest(ulong id, ref NF_UDP_CONN_REQUEST pConnInfo) => UnknownEndpoint();

        public static NF_STATUS nf_tcpPostReceive(ulong id, IntPtr buf, int len) => UnknownEndpoint();

        public static NF_STATUS nf_tcpPostSend(ulong id, IntPtr buf, int len) => UnknownEndpoint();

        public static NF_STATUS nf_udpPostReceive(ulong id, IntPtr remoteAddress, IntPtr buf, int len, IntPtr options) => UnknownEndpoint();

        public static NF_STATUS nf_udpPostSend(ulong id, IntPtr remoteAddress, IntPtr buf, int len, IntPtr options) => UnknownEndpoint();

        /// <summary>
        /// No packet was ever indicated, so there is none to pass on.
        /// </summary>
        public static NF_STATUS nf_ipPostReceive(IntPtr buf, int len, ref NF_IP_PACKET_OPTIONS options) => Initialized(NF_STATUS.NF_STATUS_FAIL);

        public static NF_STATUS nf_ipPostSend(IntPtr buf, int len, ref NF_IP_PACKET_OPTIONS options) => Initialized(NF_STATUS.NF_STATUS_FAIL);

        /// <summary>
        /// No connection was ever indicated, so every id is unknown.
        /// </summary>
        private static NF_STATUS UnknownEndpoint() => Initialized(NF_STATUS.NF_STATUS_INVALID_ENDPOINT_ID);

        private static NF_STATUS Initialized(NF_STATUS status)
        {
            lock (Sync)
            {
                return eventHandler == null ? NF_STATUS.NF_STATUS_NOT_INITIALIZED : status;
            }
        }
    }
}
