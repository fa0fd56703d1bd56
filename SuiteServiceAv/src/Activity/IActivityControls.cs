using System;
using System.Collections.Generic;
using Suite.Common.Av.Activity;

namespace Suite.Service.Av.Activity
{
    /// <summary>
    /// Adds to and clears the history of what the protection did.
    /// </summary>
    public interface IActivityControls
    {
        void AddActivity(IEnumerable<(Guid threatId, string executablePath, ActivityType type)> items);

        void Clear();
    }
}
