/*
 * Serializable response holding two timestamps with their offsets; each one keeps DateTimeOffset's
 * default value unless it is initialized.
 */
using System;
using System.Runtime.Serialization;

using Foundation.Rpc;

namespace Suite.Common.Communication.Queries;

[DataContract]
public sealed class InstallationInfoResponse : Response
{
    [DataMember]
    public DateTimeOffset InstallationDateTime { get; init; }

    [DataMember]
    public DateTimeOffset UpdateDateTime { get; init; }
}
