/*
 * Response listing drives; the list defaults to a shared empty array, so an unset list reads as
 * empty rather than null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Queries;

[DataContract]
public class SystemDrivesResponse : Response
{
    [DataMember]
    public ICollection<DriveInfo> SystemDrives { get; init; } = Array.Empty<DriveInfo>();
}
