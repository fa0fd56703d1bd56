using System;

namespace Calvotor.Sdk.Setup.Actions.Runtime
{
    /// <summary>
    /// The real version, edition and architecture of the running OS.
    /// </summary>
    public interface IOsVersion
    {
        OsArchitecture Architecture { get; }

        Version Version { get; }

        Version ServicePackVersion { get; }

        bool IsWindowsServer { get; }
    }
}
