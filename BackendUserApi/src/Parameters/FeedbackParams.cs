using System;
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Mappers;

namespace Backend.UserApi.Parameters
{
    /// <summary>
    /// Request parameters for sending user feedback. Instances are immutable once built; only the
    /// constructors set values.
    /// </summary>
    public class FeedbackParams
    {
        public FeedbackParams(string accessToken, string feedback)
        {
            AccessToken = accessToken;
            Feedback = feedback;
        }

        /// <summary>
        /// Email stays null when the two-argument constructor is used.
        /// </summary>
        public FeedbackParams(string accessToken, string feedback, string email) : this(accessToken, feedback)
        {
            Email = email;
        }
        
        [StringifyIncluded]
        [ParamName("access_token")]
        public string AccessToken { get; }

        [StringifyIncluded]
        [ParamName("feedback")]
        public string Feedback { get; }
        
        [StringifyIncluded]
        [ParamName("email")]
        public string Email { get; }

        /// <summary>
        /// A new mapper is created on every access, so callers share no mapper state.
        /// </summary>
        internal static FeedbackResponseMapper ResponseMapper => new FeedbackResponseMapper();

        /// <summary>
        /// Returns string which represents this instance. Prints all public fields decorated with <see cref="ParamName"/> attribute with theirs name and value.
        /// </summary>
        /// <returns>String which represents this instance.</returns>
        public override string ToString()
        {
            return this.AttributesToString();
        }
    }
}
