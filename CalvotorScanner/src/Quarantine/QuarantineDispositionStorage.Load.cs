using System.Collections.Generic;
using Foundation.Common.Data.Persistence;
using Microsoft.Extensions.Logging;

namespace Calvotor.Scanner.Quarantine
{
    internal partial class QuarantineDispositionStorage
    {
        /// <summary>
        /// The container key the dispositions are stored under.
        /// </summary>
        private const string DataKey = "QuarantineDispositions";

        /// <summary>
        /// Reads what <see cref="Save"/> stored; nothing stored or an unreadable record gives an
        /// empty map, and a path stored twice keeps its first record.
        /// </summary>
        public IReadOnlyDictionary<string, QuarantineItemDispositionInfo> Load()
        {
            var items = new Dictionary<string, QuarantineItemDispositionInfo>();

            lock (_lock)
            {
                if (!_dataContainer.TryReadSecure(DataKey, out (string, QuarantineItemDispositionInfo)[] dispositions))
                {
                    _logger.LogInformation("No {0} stored", "quarantine disposition");
                    return items;
                }

                foreach (var (path, disposition) in dispositions)
                {
                    if (!items.ContainsKey(path))
                    {
                        items.Add(path, disposition);
                    }
                }
            }

            _logger.LogInformation("Loaded {0} dispositions", items.Count);
            return items;
        }
    }
}
