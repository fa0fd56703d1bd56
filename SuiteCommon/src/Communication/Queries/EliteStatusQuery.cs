namespace Suite.Common.Communication.Queries
{
    using System.Runtime.Serialization;

    using Account;
    using Foundation.Rpc;

    /// <summary>
    /// Represents an <see cref="IQuery"/> requesting the SecureAnywhere Identity Protection current status.
    /// </summary>
    [DataContract]
    public sealed class EliteStatusQuery : Query
    {
        /// <summary>
        /// Constructs a new <see cref="EliteStatusQuery"/>.
        /// </summary>
        public EliteStatusQuery()
        {
        }
    }
}
