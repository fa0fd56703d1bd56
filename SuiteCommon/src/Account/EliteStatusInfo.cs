using System.Runtime.Serialization;

namespace Suite.Common.Account
{
    /// <summary>
    /// Represents user specific elite status information.
    /// </summary>
    [DataContract]
    public sealed record EliteStatusInfo
    {
        /// <summary>
        /// A dummy entry representing no elite status information / no access.
        /// </summary>
        public static readonly EliteStatusInfo Empty = new();
        /// <summary>
        /// The login id.
        /// </summary>
        [DataMember]
        public string Login
        {
            // Record value equality lets callers test "no access" with == Empty, since every
            // member of Empty keeps its default.
            get;
            init;
        } = string.Empty;
        /// <summary>
        /// The number of developer licenses for this identity.
        /// </summary>
        [DataMember]
        public uint DevMax
        {
            // Unsigned, so a count is zero or more; zero is also the value in Empty.
            get;
            set;
        }
        /// <summary>
        /// The number of premium developer licenses for this identity.
        /// </summary>
        [DataMember]
        public uint DevMaxPremium
        {
            get;
            set;
        }
        /// <summary>
        /// The number of used (active) developer licenses for this identity.
        /// </summary>
        [DataMember]
        public uint DevMaxUsed
        {
            // Nothing here ties this count to DevMax or DevMaxPremium, so it may exceed either.
            get;
            set;
        }
        /// <summary>
        /// Gets a value indicating whether the association (currently in use) is anonymous.
        /// </summary>
        [DataMember]
        public bool IsAnonymous
        {
            get;
            set;
        }
        /// <summary>
        /// Gets the elite token.
        /// </summary>
        [DataMember]
        public string EliteToken
        {
            // Tokens default to empty strings, so an empty token marks a missing token.
            get;
            init;
        } = string.Empty;
        /// <summary>
        /// Gets the JWT.
        /// </summary>
        [DataMember]
        public string JWT
        {
            get;
            init;
        } = string.Empty;
        /// <summary>
        /// Gets the refresh JWT.
        /// </summary>
        [DataMember]
        public string JWTRefresh
        {
            get;
            init;
        } = string.Empty;
    }
}
