/*
 * Reports whether home is substituted, raising property-change notifications for that value.
 */
using System.ComponentModel;
using Foundation.Common;

namespace Suite.Client.Presentation.Workflows.Dashboard
{
    public interface IHomeInfoService : INotifyPropertyChanged
    {
        bool IsHomeSubstituted { get; }
    }
}
