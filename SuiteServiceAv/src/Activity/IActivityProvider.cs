using System;
using System.Collections.Generic;
using Suite.Common.Av.Activity;

namespace Suite.Service.Av.Activity
{
    /// <summary>
    /// The history of what the protection did, oldest first.
    /// </summary>
    public interface IActivityProvider
    {
        event EventHandler ActivitiesChanged;

        IReadOnlyCollection<ActivityItem> Activities { get; }
    }
}
