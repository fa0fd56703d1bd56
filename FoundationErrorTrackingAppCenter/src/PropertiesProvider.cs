using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;

namespace Foundation.ErrorTracking.AppCenter
{
    /// <summary>
    /// The current process's name and start time.
    /// </summary>
    internal sealed class PropertiesProvider : IPropertiesProvider
    {
        public IReadOnlyDictionary<string, object> GetProperties()
        {
            // The Process object is disposed on return, after its name and start time have been
            // read into the dictionary.
            using var process = Process.GetCurrentProcess();

            return ImmutableDictionary<string, object>.Empty
                .Add(LogProperties.StandardNames.ProcessName, process.ProcessName)
                .Add(LogProperties.StandardNames.LaunchTimestamp, process.StartTime.ToUniversalTime());
        }
    }
}
