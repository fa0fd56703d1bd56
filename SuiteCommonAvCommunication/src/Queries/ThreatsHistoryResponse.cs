/*
 * Response exposing a settable list of threat items through an explicit backing field.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Queries;

[DataContract]
public sealed class ThreatsHistoryResponse : Response
{
    private IList<ThreatItemInfo> _historyInfo;

    [DataMember]
    public IList<ThreatItemInfo> ThreatHistoryInfo
    {
        get { return _historyInfo; }
        set { _historyInfo = value; }
    }

    public ThreatsHistoryResponse() : base()
    {
        // A fresh List makes the default list writable, unlike the empty arrays used by other
        // responses; the setter still accepts null.
        _historyInfo = new List<ThreatItemInfo>();
    }
}
