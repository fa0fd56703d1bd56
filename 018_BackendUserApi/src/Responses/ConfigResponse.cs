using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Backend.UserApi.Responses
{
    /// <summary>
    /// Response for the common-config endpoint
    /// </summary>
    [DataContract]
    public class ConfigResponse : BaseBackendResponse
    {
        /// <summary>
        /// Gets or sets config dictionary
        /// </summary>
        public Dictionary<string,string> Config { get; internal set; }

        /// <summary>
        /// Uses for initialize new instance.
        /// </summary>
        /// <param name="ctx">Streaming context</param>
        [OnDeserializing]
        internal void Initialize(StreamingContext ctx)
        {
            // Runs before members are filled, so a payload with no result field still reads as
            // success and Config is never null.
            RawResult = "success";
            Config = new Dictionary<string, string>();
        }
    }
}
