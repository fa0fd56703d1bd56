/*
 * Turns Hydra connection log entries into VpnConnectionLogEntryEx records for a log consumer. The
 * entries come either straight from a MelraDor host or from a sequence the caller already has.
 * ParseConnectionLog produces such a sequence from JSON text, and GetConnectedServerEntry picks
 * the entry that HydraConnectionInfo uses as its server endpoint.
 */
using Foundation.Annotations;
using Foundation.Common.Interop;
using System.Collections.Generic;
using System.Linq;
using Foundation.Common.Serialization;
using Foundation.ExtProc.Hydra;
using System.Runtime.InteropServices;

namespace Foundation.Vpn.Hydra
{
    internal static class HydraConnectionLogHelper
    {
        public static void FillConnectionLog(MelraDor host, IVpnConnectionLogConsumer connectionLogConsumer)
        {
            Check.NotNull(host, nameof(host));
            Check.NotNull(connectionLogConsumer, nameof(connectionLogConsumer));

            // If an ExtProcException or InvalidComObjectException is raised while reading, the
            // loop stops silently; entries already added stay with the consumer.
            try
            {
                foreach (var i in host.QueryConnectionLog())
                {
                    connectionLogConsumer.AddEntry(new VpnConnectionLogEntryEx(
                        i.Host,
                        i.Address,
                        i.Port,
                        (int)i.StateCode,
                        (int)i.ErrorCode,
                        i.Duration,
                        i?.Route,
                        i?.Sni
                        ));
                }
            }
            catch (ExtProcException)
            {
                // SDK may not support for GetConnectionLog yet.
            }
            catch (InvalidComObjectException)
            {
                // SDK may not support for GetConnectionLog yet.
            }
        }

        public static void FillConnectionLog(IEnumerable<IConnectionLogEntry> connectionLogEntries, IVpnConnectionLogConsumer connectionLogConsumer)
        {
            Check.NotNull(connectionLogEntries, nameof(connectionLogEntries));
            Check.NotNull(connectionLogConsumer, nameof(connectionLogConsumer));

            try
            {
                // Enumeration may be deferred, so an exception the source throws during iteration
                // is also caught here.
                foreach (var i in connectionLogEntries)
                {
                    connectionLogConsumer.AddEntry(new VpnConnectionLogEntryEx(
                        i.Host,
                        i.Address,
                        i.Port,
                        (int)i.StateCode,
                        (int)i.ErrorCode,
                        i.Duration,
                        i?.Route,
                        i?.Sni
                    ));
                }
            }
            catch (ExtProcException)
            {
                // SDK may not support for GetConnectionLog yet.
            }
            catch (InvalidComObjectException)
            {
                // SDK may not support for GetConnectionLog yet.
            }
        }

        public static IEnumerable<IConnectionLogEntry> ParseConnectionLog(string log)
        {
            // Null text yields an empty sequence rather than null, as does JSON that deserializes
            // to null, so callers can enumerate the result directly.
            var entries = log == null ? null : ObjectFormatter.FromJson<List<HydraConnectionLogEntry>>(log);
            return entries ?? Enumerable.Empty<HydraConnectionLogEntry>();
        }

        public static IConnectionLogEntry GetConnectedServerEntry(IEnumerable<IConnectionLogEntry> connectionLogEntries)
        {
            // Keeps entries in the Connected state whose Route is exactly "server", then takes the
            // one with the smallest Duration. For example, durations 120 and 45 give the entry
            // with 45. Returns null when the input is null or nothing matches.
            return connectionLogEntries?.Where(e => e.StateCode == ConnectionStateCode.Connected && e.Route == "server")?.OrderBy(e => e.Duration)?.FirstOrDefault();
        }
    }
}
