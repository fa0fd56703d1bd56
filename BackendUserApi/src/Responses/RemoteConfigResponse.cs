/*
 * Remote configuration reply: only DisableOptimalLocation, Application and Files are read from the
 * payload. The other public properties have no data-member mark and are left for code in this
 * assembly to set.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Backend.UserApi.Model.RemoteConfig;

namespace Backend.UserApi.Responses;

[DataContract]
public class RemoteConfigResponse : BaseBackendResponse
{
    public IList<string> SupportEmails { get; internal set; }

    public IList<string> TorrentIpAddresses { get; internal set; }

    public IList<string> BackendAddresses { get; internal set; }

    public string ByPassHash { get; internal set; }

    public string PatchData { get; internal set; }

    public string ClientNetworksListHash { get; internal set; }

    [DataMember(Name = "disable_optimal_location")]
    public bool DisableOptimalLocation { get; internal set; }

    public string CurrentVersion { get; internal set; }

    public string DownloadAddress { get; internal set; }

    public string CurrentVersionDebug { get; internal set; }

    public string DownloadAddressDebug { get; internal set; }

    public string PurchasePageAddress { get; internal set; }

    /// <summary>
    /// Internal, so only code in this assembly can read the application section, and the files
    /// section below.
    /// </summary>
    [DataMember(Name = "application")]

    internal Application Application { get; set; }

    [DataMember(Name = "files")]
    internal Files Files { get; set; }

    /// <summary>
    /// Runs before members are read: RawResult starts as "OK" and the two lists start empty.
    /// BackendAddresses gets no list here.
    /// </summary>
    [OnDeserializing]
    internal void Initialize(StreamingContext ctx)
    {
        RawResult =  "OK";
        SupportEmails = new List<string>();
        TorrentIpAddresses = new List<string>();
    }
}
