using System;

namespace Suite.Service.Av.Activity
{
    /// <summary>
    /// How long activity entries are kept.
    /// </summary>
    internal interface IActivitySettings
    {
        TimeSpan HistoryDepth { get; }
    }
}
