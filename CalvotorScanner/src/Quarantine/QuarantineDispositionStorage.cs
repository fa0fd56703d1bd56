/*
 * Persists the disposition map as an array of (path, info) tuples in a data container. The static
 * constructor registers a codec for that tuple array type once, before any instance is used. Save
 * copies the incoming dictionary into an array and then writes it under a lock, so concurrent
 * saves do not overlap.
 */
using System.Collections.Generic;
using System.Linq;
using Calvotor.Common;
using Foundation.Annotations;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Serialization;
using Microsoft.Extensions.Logging;

namespace Calvotor.Scanner.Quarantine
{
    internal partial class QuarantineDispositionStorage : IQuarantineDispositionStorage
    {
        private readonly ILogger _logger;
        private readonly IDataContainer _dataContainer;
        private readonly object _lock = new object();

        static QuarantineDispositionStorage()
        {
            var codec = DataContractCodec.Create<(string, QuarantineItemDispositionInfo)[]>();
            BitCodec.RegisterCodec(codec);
        }

        public QuarantineDispositionStorage(
            ILogger<QuarantineDispositionStorage> logger,
            IDataContainer dataContainer)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(dataContainer, nameof(dataContainer));
            _logger = logger;
            _dataContainer = dataContainer;
        }

        public void Save(IReadOnlyDictionary<string, QuarantineItemDispositionInfo> items)
        {
            // The copy is made before taking the lock, so only the secure write and its logging
            // are serialized.
            var dispositions = items.Select(p => (p.Key, p.Value)).ToArray();

            lock (_lock)
            {
                var result = _dataContainer.TryWriteSecure(DataKey, dispositions);

                // A failed write is only logged. The caller is not told, and the previous stored
                // state is what remains in the container.
                if (!result)
                {
                    _logger.LogError("Failed to save {0}", "quarantine disposition");
                }
                else
                {
                    _logger.LogInformation("Saved disposition {0}", string.Join(",", dispositions));
                }
            }
        }
    }
}
