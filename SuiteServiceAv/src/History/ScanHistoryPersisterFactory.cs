/*
 * Supplies one history persister per scan type, each storing that type's scans as an array
 * valuable named after the type. The valuables live inside a ScanHistory container opened from the
 * injected data container. Persisters are created on first request and cached, so later requests
 * for the same type share one instance.
 */
using Foundation.Annotations;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Extensions;
using Suite.Common.Av;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Suite.Service.Av.History
{
    internal sealed class ScanHistoryPersisterFactory : IScanHistoryPersisterFactory
    {
        private readonly IDataContainer _dataContainer;
        private readonly ConcurrentDictionary<ScanType, IScanHistoryPersister> _persisters;

        public ScanHistoryPersisterFactory(IDataContainer dataContainer)
        {
            Check.NotNull(dataContainer, nameof(dataContainer));

            // The field keeps the opened child container, not the argument, and Dispose releases
            // that child.
            _dataContainer = dataContainer.Open("ScanHistory");
            _persisters = new ConcurrentDictionary<ScanType, IScanHistoryPersister>();
        }

        public IScanHistoryPersister GetPersister(ScanType scanType)
        {
            // GetOrAdd may run CreatePersister more than once when calls race, but only one result
            // is stored and returned.
            return _persisters.GetOrAdd(scanType, CreatePersister);
        }

        private IScanHistoryPersister CreatePersister(ScanType scanType)
        {
            return new ValuablePersister(_dataContainer.CreateValuable(scanType.ToString(), Array.Empty<ScanInfo>()));
        }

        public void Dispose()
        {
            _dataContainer.Dispose();
        }

        private sealed class ValuablePersister : IScanHistoryPersister
        {
            private readonly Foundation.Common.Data.Valuable<ScanInfo[]> _valuable;
            public ValuablePersister(Foundation.Common.Data.Valuable<ScanInfo[]> valuable)
            {
                this._valuable = valuable;
            }

            public IEnumerable<ScanInfo> Load()
            {
                return this._valuable.Value;
            }

            public void Persist(IReadOnlyCollection<ScanInfo> scanHistory)
            {
                // The whole history is written as one array that replaces the previous value.
                this._valuable.Value = scanHistory.ToArray(scanHistory.Count);
            }
        }
    }
}
