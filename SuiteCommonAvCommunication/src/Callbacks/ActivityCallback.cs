/*
 * Callback record that carries a sequence of activity items. The known type lets the data contract
 * serializer handle an ActivityItem array behind the interface.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Foundation.Annotations;
using Foundation.Rpc;
using Suite.Common.Av.Activity;

namespace Suite.Common.Av.Communication.Callbacks;

[DataContract]
[KnownType(typeof (ActivityItem[]))]
public record ActivityCallback : Callback
{
    readonly IEnumerable<ActivityItem> activities;
    
    /// <summary>
    /// Starts with an empty array, so a callback built without an initializer holds no activities
    /// instead of null.
    /// </summary>
    public ActivityCallback()
    {
        this.Activities = Array.Empty<ActivityItem>();
    }

    [DataMember]
    public IEnumerable<ActivityItem> Activities { get => this.activities; init => this.activities = value; }
}
