namespace Suite.Common.Communication.Queries
{
    using System.Runtime.Serialization;
    using Foundation.Rpc;

    /// <summary>
    /// Represents an <see cref="IResponse"/> from an <see cref="ClientSettingsQuery"/>.
    /// </summary>
    [DataContract]
    public sealed class ClientSettingsResponse : Response
    {
        /// <summary>
        /// If true, the application will start automatically when the user logs in to Windows.
        /// </summary>
        [DataMember]
        public bool RunOnWindowsLaunch { get; init; }
    }
}
