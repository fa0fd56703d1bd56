namespace Suite.Common.Communication.Queries
{
    using System.Runtime.Serialization;

    using Account;
    using Foundation.Rpc;

    /// <summary>
    /// Represents an <see cref="IQuery"/> that requests SecureAnywhere Service to delete all Identity-related
    /// data on the device and log the device out.
    /// </summary>
    [DataContract]
    public sealed class EliteDeleteAccountQuery : Query
    {
        /// <summary>
        /// Constructs a new <see cref="EliteDeleteAccountQuery"/>.
        /// </summary>
        public EliteDeleteAccountQuery()
        {
        }
    } 
}
