using Calvotor.Aura.Manager.NsaLib;

namespace Calvotor.Aura.Manager.Tracking;

/// <summary>
/// The names and messages of the engine crash tracking.
/// </summary>
internal static class EngineCrashStrings
{
    /// <summary>
    /// The engine's Windows service, whose stops are checked for crashes.
    /// </summary>
    public const string EngineServiceName = NmPlatformConstants.OnAccessSvcName;

    /// <summary>
    /// How the service control manager names the service in its termination events.
    /// </summary>
    public const string EngineServiceDisplayName = NmPlatformConstants.OnAccessSvcName;

    public const string SystemLogName = "System";

    public const string TaskQueueName = "EngineCrashTracking";

    public const string OperationName = "TrackEngineCrash";

    public const string CrashAction = "engine_crash";

    public const string EngineCrashedMessage = "{Service} crashed with exit code {ExitCode}";

    public const string EngineCrashedArgument = EngineServiceName;

    public const string EventLogNotFoundMessage = "Event log {LogName} not found";

    public const string EventLogNotFoundArgument = SystemLogName;
}
