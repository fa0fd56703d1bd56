using System.Runtime.Serialization;

namespace Backend.UserApi.Responses
{
    /// <summary>
    /// Response for the feedback endpoint.
    /// </summary>
    [DataContract]
    public class FeedbackResponse : BaseBackendResponse
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FeedbackResponse()
        {
        }
    }
}
