namespace Suite.Common.Communication.Queries
{
    using System.Runtime.Serialization;

    using Foundation.Rpc;

    /// <summary>
    /// Represents an <see cref="IQuery"/> requesting client settings.
    /// </summary>
    [DataContract]
    public sealed class ClientSettingsQuery : Query
    {
        /// <summary>
        /// Constructs a new <see cref="ClientSettingsQuery"/>.
        /// </summary>
        public ClientSettingsQuery() { }
    }
}
