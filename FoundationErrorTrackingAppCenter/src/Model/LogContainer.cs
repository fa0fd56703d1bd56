/*
 * Wraps a batch of logs so they serialize as one JSON object with a "logs" array.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Foundation.ErrorTracking.AppCenter.Model
{
    internal sealed class LogContainer
    {
        private readonly IList<Log> _logs;

        public LogContainer(IList<Log> logs)
        {
            Logs = logs;
        }

        [JsonProperty(PropertyName = "logs")]
        public IList<Log> Logs
        {
            get => _logs;
            init => _logs = value;
        }
    }
}
