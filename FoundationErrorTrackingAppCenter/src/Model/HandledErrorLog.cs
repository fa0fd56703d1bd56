/*
 * Log entry of type "handledError" that carries one serialized exception and the process
 * architecture reported by the environment.
 */
using System;
using Newtonsoft.Json;

namespace Foundation.ErrorTracking.AppCenter.Model
{
    [JsonObject(JsonIdentifier)]
    internal class HandledErrorLog : Log
    {
        internal const string JsonIdentifier = "handledError";
        internal const string Type = JsonIdentifier;

        private readonly ExceptionDto _exception;
        private readonly string _architecture;

        /// <summary>
        /// PROCESSOR_ARCHITEW6432 is set by Windows only for a 32-bit process on 64-bit Windows, so
        /// Architecture is otherwise null unless an initializer sets it.
        /// </summary>
        public HandledErrorLog()
        {
            _architecture = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432");
        }

        [JsonProperty(PropertyName = "exception")]
        public ExceptionDto Exception
        {
            get => _exception;
            init => _exception = value;
        }

        [JsonProperty(PropertyName = "architecture")]
        public string Architecture
        {
            get => _architecture;
            init => _architecture = value;
        }
    }
}
