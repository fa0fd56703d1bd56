/*
 * Read-only release details, with the version typed as System.Version.
 */
using System;

namespace Foundation.ErrorTracking.Sentry
{
    public interface ISentryRelease
    {
        string ProjectName { get; }
        Version Version { get; }
        string Environment { get; }
    }
}
