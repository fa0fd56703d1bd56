namespace Suite.Common.Communication.Queries
{
    using System.Runtime.Serialization;

    using Foundation.Rpc;

    /// <summary>
    /// Represents an <see cref="IQuery"/> requesting the current <see cref="Account.AuthState"/>.
    /// </summary>
    [DataContract]
    public sealed class AuthStateQuery : Query
    {
        /// <summary>
        /// Constructs a new <see cref="AuthStateQuery"/>.
        /// </summary>
        public AuthStateQuery()
        {
        }
    }
}
