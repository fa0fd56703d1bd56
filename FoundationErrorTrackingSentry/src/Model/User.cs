using Newtonsoft.Json;

namespace Foundation.ErrorTracking.Sentry.Model
{
    /// <summary>
    /// Sentry user data (an individual person, not Sentry itself).
    /// </summary>
    internal class User
    {
        /// <summary>
        /// Both values are null unless they are initialized, and the serializer writes them as JSON
        /// null.
        /// </summary>
        private readonly string id;

        private readonly string email;

        /// <summary>
        /// Uniquely identifies the user.
        /// </summary>
        [JsonProperty( "id" )]
        public string Id { get => id; init => id = value; }

        /// <summary>
        /// Email address of the user.
        /// </summary>
        [JsonProperty( "email" )]
        public string Email { get => email; init => email = value; }
    }
}
