/*
 * Holds remote configuration returned by the backend. Because the class is a data contract, only
 * the members marked DataMember (disable_optimal_location, application and files) are read from or
 * written to serialized data. The other public properties carry no DataMember attribute, so the
 * serializer skips them, and their internal setters leave them to be filled from inside this
 * assembly. Initialize runs before any member is read, so the defaults it sets hold wherever the
 * payload gives no value.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Backend.UserApi.Model.RemoteConfig;

namespace Backend.UserApi.Responses
{
    [DataContract]
    public class RemoteConfigResponse : BaseBackendResponse
    {
        private IList<string> supportEmails;
        private IList<string> torrentIpAddresses;
        private IList<string> backendAddresses;
        private string byPassHash;
        private string patchData;
        private string clientNetworksListHash;
        private bool disableOptimalLocation;
        private string currentVersion;
        private string downloadAddress;
        private string currentVersionDebug;
        private string downloadAddressDebug;
        private string purchasePageAddress;
        private Application application;
        private Files files;

        /// <summary>
        /// An absent disable_optimal_location key leaves this false, the bool default.
        /// </summary>
        [DataMember(Name = "disable_optimal_location")]
        public bool DisableOptimalLocation
        {
            get { return disableOptimalLocation; }
            internal set { disableOptimalLocation = value; }
        }

        /// <summary>
        /// Not a data member; starts as an empty list after deserialization because Initialize
        /// creates it.
        /// </summary>
        public IList<string> SupportEmails
        {
            get { return supportEmails; }
            internal set { supportEmails = value; }
        }

        public IList<string> TorrentIpAddresses
        {
            get { return torrentIpAddresses; }
            internal set { torrentIpAddresses = value; }
        }

        /// <summary>
        /// Not a data member and not set by Initialize, so it stays null after deserialization
        /// unless set internally.
        /// </summary>
        public IList<string> BackendAddresses
        {
            get { return backendAddresses; }
            internal set { backendAddresses = value; }
        }

        public string ByPassHash
        {
            get { return byPassHash; }
            internal set { byPassHash = value; }
        }

        public string PatchData
        {
            get { return patchData; }
            internal set { patchData = value; }
        }

        public string ClientNetworksListHash
        {
            get { return clientNetworksListHash; }
            internal set { clientNetworksListHash = value; }
        }

        public string CurrentVersion
        {
            get { return currentVersion; }
            internal set { currentVersion = value; }
        }

        public string DownloadAddress
        {
            get { return downloadAddress; }
            internal set { downloadAddress = value; }
        }

        public string CurrentVersionDebug
        {
            get { return currentVersionDebug; }
            internal set { currentVersionDebug = value; }
        }

        public string DownloadAddressDebug
        {
            get { return downloadAddressDebug; }
            internal set { downloadAddressDebug = value; }
        }

        public string PurchasePageAddress
        {
            get { return purchasePageAddress; }
            internal set { purchasePageAddress = value; }
        }

        /// <summary>
        /// The property is internal, but the DataMember attribute still makes the data contract
        /// serializer read and write it.
        /// </summary>
        [DataMember(Name = "application")]
        internal Application Application
        {
            get { return application; }
            set { application = value; }
        }

        [DataMember(Name = "files")]
        internal Files Files
        {
            get { return files; }
            set { files = value; }
        }

        /// <summary>
        /// Data contract deserialization does not call this constructor, so the defaults come from
        /// Initialize instead.
        /// </summary>
        public RemoteConfigResponse()
        {
        }

        /// <summary>
        /// OnDeserializing fires before member values are assigned, so a payload without data still
        /// gives a warning RawResult and non-null support email and torrent address lists. Any
        /// other list here is left null.
        /// </summary>
        [OnDeserializing]
        internal void Initialize(StreamingContext ctx)
        {
            RawResult = "Warning: no config found";
            SupportEmails = new List<string>();
            TorrentIpAddresses = new List<string>();
        }
    }
}
