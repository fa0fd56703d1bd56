/*
 * Read-only activity entry: a name, activity-type text and a DateTimeOffset timestamp that keeps
 * its UTC offset.
 */
using System;
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IActivityItemViewModel : IViewModel
    {
        string Name { get; }

        string ActivityType { get; }

        DateTimeOffset TimeStamp { get; }
    }
}
