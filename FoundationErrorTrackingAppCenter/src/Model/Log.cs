/*
 * Common shape of every log entry: a unique id, a timestamp, an optional user, the device
 * description and optional custom properties, each under its JSON name.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Foundation.ErrorTracking.AppCenter.Model
{
    internal class Log
    {
        private readonly Guid _id;
        private DateTime _timestamp;
        private string _userId;
        private Device _device;
        private readonly IReadOnlyDictionary<string, object> _properties;

        public Log()
        {
            // Each instance gets a new random id, which has no setter and so cannot be replaced.
            _id = Guid.NewGuid();
        }

        [JsonProperty(PropertyName = "id")]
        public Guid Id => _id;

        [JsonProperty(PropertyName = "timestamp", Required = Required.Always)]
        public DateTime Timestamp
        {
            get => _timestamp;
            set => _timestamp = value;
        }

        [JsonProperty(PropertyName = "userId")]
        public string UserId
        {
            get => _userId;
            set => _userId = value;
        }

        /// <summary>
        /// Required: serializing a log whose Device is null throws, so it must be assigned before
        /// sending.
        /// </summary>
        [JsonProperty(PropertyName = "device", Required = Required.Always)]
        public Device Device
        {
            get => _device;
            set => _device = value;
        }

        /// <summary>
        /// Unlike the other properties this one is init-only and so can only be set at
        /// construction.
        /// </summary>
        [JsonProperty(PropertyName = "properties")]
        public IReadOnlyDictionary<string, object> Properties
        {
            get => _properties;
            init => _properties = value;
        }
    }
}
