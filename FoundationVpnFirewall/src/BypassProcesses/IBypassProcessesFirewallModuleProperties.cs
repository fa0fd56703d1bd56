/*
 * Holds a settable on/off flag and a process list for the bypass-processes module.
 */
using System.Collections.Generic;

namespace Foundation.Vpn.Firewall.BypassProcesses
{
    public interface IBypassProcessesFirewallModuleProperties
    {
        bool Enabled { get; set; }

        IReadOnlyCollection<string> BypassProcesses { get; set; }
    }
}
