using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Foundation.Annotations;
using Foundation.Tracking;

namespace Foundation.Installer.Common.Tracking
{
    /// <summary>
    /// Base class for <see cref="IEventTracker"/> using global properties.
    /// </summary>
    public abstract class BaseEventTracker : IEventTracker
    {
        #region Fields

        /// <summary>
        /// Adds global properties and the timestamp to every event that this base class prepares.
        /// </summary>
        private readonly IGlobalPropertiesService _globalPropertiesService;
        private readonly JsonSerializer _serializer;

        #endregion
        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseEventTracker"/> class.
        /// </summary>
        /// <param name="globalPropertiesService">The global properties service.</param>
        protected BaseEventTracker([NotNull] IGlobalPropertiesService globalPropertiesService)
        {
            _globalPropertiesService = Check.NotNull(globalPropertiesService, nameof(globalPropertiesService));
            // One serializer is built per tracker and reused for every event. Formatting.None
            // writes compact JSON.
            _serializer = JsonSerializer.Create(new JsonSerializerSettings
                                                {
                                                    Formatting = Formatting.None
                                                });
        }

        #endregion
        #region IEventTracker members

        /// <summary>
        /// Tracks event with payload.
        /// </summary>
        /// <param name="eventMetadata">The event metadata.</param>
        /// <param name="payload">The payload.</param>
        public abstract void Track(EventMetadata eventMetadata, IReadOnlyDictionary<string, object> payload);

        #endregion
        #region Methods

        /// <summary>
        /// Prepares event.
        /// </summary>
        /// <param name="eventName">Name of the event.</param>
        /// <param name="payload">The payload.</param>
        /// <returns>Updated payload with all additional information.</returns>
        protected IReadOnlyDictionary<string, object> Prepare(string eventName, IReadOnlyDictionary<string, object> payload)
        {
            // Gives the fixed envelope {"event", "payload"}; the global properties go into the
            // payload, not at the top level.
            var data = new Dictionary<string, object>
                       {
                           ["event"] = eventName,
                           ["payload"] = UpdateProperties(payload)
                       };

            // The timestamp is added last, on the envelope rather than on the payload.
            return _globalPropertiesService.UpdateTimestamp(data);
        }

        private IReadOnlyDictionary<string, object> UpdateProperties(IReadOnlyDictionary<string, object> payload)
            => _globalPropertiesService.UpdateProperties(payload);

        /// <summary>
        /// Serializes data as <c>Json</c>.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Serialized data.</returns>
        protected string SerializeData(IReadOnlyDictionary<string, object> data)
        {
            // 2056 is only the starting capacity; longer output still grows the builder.
            var dataBuilder = new StringBuilder(2056);
            using (var jsonWriter = new JsonTextWriter(new StringWriter(dataBuilder, CultureInfo.InvariantCulture)))
            {
                _serializer.Serialize(jsonWriter, data);

                // The text is read while the writer is still open; the default serializer flushes
                // the writer after Serialize.
                return dataBuilder.ToString();
            }
        }

        #endregion
    }
}
