/*
 * Internal data contract for the application part of the remote configuration. It holds support
 * addresses, the current version and download link with separate debug counterparts, and the
 * purchase page link. It also holds a list of backend addresses wrapped in BackendAdress objects.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.RemoteConfig
{
    [DataContract]
    internal class Application
    {
        [DataMember(Name = "support")]
        internal List<string> SupportEmails { get; set; }
        
        [DataMember(Name = "current_version")]
        internal string CurrentVersion { get; set; }

        [DataMember(Name = "download_url")]
        internal string DownloadUrl { get; set; }

        [DataMember(Name = "current_version_debug")]
        internal string CurrentVersionDebug { get; set; }

        [DataMember(Name = "download_url_debug")]
        internal string DownloadUrlDebug { get; set; }

        [DataMember(Name = "purchase_page_url")]
        internal string PurchasePageUrl { get; set; }
        
        /// <summary>
        /// Each element wraps one url object rather than a plain string.
        /// </summary>
        [DataMember(Name = "backend_urls")]
        internal List<BackendAdress> BackendAddresses { get; set; }
    }
}
