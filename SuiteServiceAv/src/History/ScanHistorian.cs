/*
 * Routes scan history by scan type. The constructor builds one ScanTypeHistorian for each distinct
 * ScanType value and gives each its own persister from the factory. The public methods then
 * forward to the historian for the requested type. Initialize must run for the historians to queue
 * loading of their stored history, and disposal is passed on to all of them.
 */
using Foundation.Annotations;
using Foundation.Common.Time;
using Foundation.Composition;
using Suite.Common.Av;
using Suite.Common.Av.Communication;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Suite.Service.Av.History
{
    internal sealed class ScanHistorian : IScanHistorian, IContainerScopeService, IDisposable, IAsyncDisposable
    {
        /// <summary>
        /// Holds one historian for every distinct ScanType value and is filled only in the
        /// constructor, so a lookup for a defined value always finds one.
        /// </summary>
        private readonly Dictionary<ScanType, ScanTypeHistorian> _historians;

        public ScanHistorian(
            IScanEvents scanEvents,
            ICalendarTimeService calendarTimeService,
            IScanHistoryPersisterFactory scanHistoryPersisterFactory)
        {
            Check.NotNull(scanEvents, nameof(scanEvents));
            Check.NotNull(calendarTimeService, nameof(calendarTimeService));
            Check.NotNull(scanHistoryPersisterFactory, nameof(scanHistoryPersisterFactory));

            _historians = CreateHistorians(scanEvents, calendarTimeService, scanHistoryPersisterFactory);
        }

        public void Initialize()
        {
            foreach (ScanTypeHistorian historian in _historians.Values)
            {
                historian.Initialize();
            }
        }

        public async ValueTask DisposeAsync()
        {
            // Starts every historian's disposal together and waits for all of them; a failure in
            // one surfaces only after the others have finished.
            await Task.WhenAll(_historians.Values.Select(historian => historian.DisposeAsync().AsTask())).ConfigureAwait(false);
        }

        public void Dispose()
        {
            foreach (ScanTypeHistorian historian in _historians.Values)
            {
                historian.Dispose();
            }
        }

        public IEnumerable<ScanInfo> GetHistory(ScanType scanType, DateTimeOffset from)
        {
            // The dictionary indexer throws KeyNotFoundException for a value outside the enum's
            // defined values.
            return _historians[scanType].GetHistory(from);
        }
        private static Dictionary<ScanType, ScanTypeHistorian> CreateHistorians(IScanEvents scanEvents, ICalendarTimeService calendarTimeService, IScanHistoryPersisterFactory scanHistoryPersisterFactory)
        {
            var dictionary = new Dictionary<ScanType, ScanTypeHistorian>();
            // Enum.GetValues returns a value once per name; names sharing a value (Memory is
            // OnAccess) share one historian, so each value is taken once.
            foreach (ScanType scanType in Enum.GetValues(typeof(ScanType)).OfType<ScanType>().Distinct())
            {
                IScanHistoryPersister persister = scanHistoryPersisterFactory.GetPersister(scanType);

                dictionary.Add(scanType, new ScanTypeHistorian(scanEvents, calendarTimeService, persister, scanType));
            }
            return dictionary;
        }

        /// <summary>
        /// Passes each item to the historian of its ScannerType, and drops items whose type matches
        /// no defined value. scanInfos is enumerated once per distinct type, and the result is true
        /// in every case.
        /// </summary>
        public bool DeleteHistoryItems(IEnumerable<ThreatItemInfo> scanInfos)
        {
            // Grupuję elementy z komunikacji po polu ScanType
            foreach (ScanType scanType in Enum.GetValues(typeof(ScanType)).OfType<ScanType>().Distinct())
            {
                // Wyodrębniam elementy dla danego ScanType
                var items = scanInfos.Where(x => x.ScannerType == scanType).ToList();
                if (items.Any())
                {
                    _historians[scanType].DeleteHistoryItems(items);
                }
            }

            return true;
        }
    }
}
