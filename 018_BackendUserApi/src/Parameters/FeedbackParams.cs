/*
 * Carries an access token, feedback text and an optional email, all read-only after construction,
 * and returns a new feedback response mapper each time ResponseMapper is read.
 */
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;

namespace Backend.UserApi.Parameters
{
    public class FeedbackParams
    {
        private readonly string _accessToken;
        private readonly string _feedback;
        private readonly string _email;

        public FeedbackParams(string accessToken, string feedback)
        {
            _accessToken = accessToken;
            _feedback = feedback;
        }

        /// <summary>
        /// Chains to the two-argument constructor for the token and feedback, then adds the email.
        /// </summary>
        public FeedbackParams(string accessToken, string feedback, string email)
            : this(accessToken, feedback)
        {
            _email = email;
        }

        [StringifyIncluded]
        [ParamName("access_token")]
        public string AccessToken => _accessToken;

        [ParamName("feedback")]
        [StringifyIncluded]
        public string Feedback => _feedback;

        /// <summary>
        /// Null when the two-argument constructor was used.
        /// </summary>
        [ParamName("email")]
        [StringifyIncluded]
        public string Email => _email;

        internal static Mappers.FeedbackResponseMapper ResponseMapper
        {
            get
            {
                return new Mappers.FeedbackResponseMapper();
            }
        }

        public override string ToString() => this.AttributesToString();
    }
}
