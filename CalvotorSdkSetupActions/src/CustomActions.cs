/*
 * Exposes the installer entry points. Each method marked [CustomAction] is a thin wrapper that
 * passes the session and one action type to BootstrapAndRun. Every call therefore builds its own
 * container and returns the action's result, or Failure if anything throws. To add an entry point,
 * add a method here with the attribute and pass it a type that implements ICustomAction.
 * AssemblyLocation gives the file path of this assembly.
 */
using System.IO.Abstractions;
using Calvotor.Sdk.Setup.Actions.Actions;
using Calvotor.Sdk.Setup.Actions.Actions.Communication;
using Calvotor.Sdk.Setup.Actions.Actions.Debug;
using Calvotor.Sdk.Setup.Actions.Actions.Process;
using Calvotor.Sdk.Setup.Actions.Actions.Registry;
using Calvotor.Sdk.Setup.Actions.IoC;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.MinIoC;
using WixSharp;

namespace Calvotor.Sdk.Setup.Actions;

public static class CustomActions
{
    /// <summary>
    /// None of these wrappers passes service modules, so each action sees only the built-in
    /// registrations from ActionBootstrapper.
    /// </summary>
    [CustomAction]
    public static ActionResult Fail(Session session) 
        => session.BootstrapAndRun<FailAction>();

    [CustomAction]
    public static ActionResult Sleep(Session session)
        => session.BootstrapAndRun<SleepAction>();

    [CustomAction]
    public static ActionResult LogPropertyValue(Session session)
        => session.BootstrapAndRun<LogPropertyValueAction>();

    /// <summary>
    /// The Binary and IO action types are qualified with Actions. because those namespaces are not
    /// imported in this file.
    /// </summary>
    [CustomAction]
    public static ActionResult SaveBinary(Session session)
        => session.BootstrapAndRun<Actions.Binary.SaveBinaryAction>();

    /// <summary>
    /// MoveFile and MoveFileForce map to two distinct action types. Any difference in behaviour
    /// lies in those types, not in these wrappers.
    /// </summary>
    [CustomAction]
    public static ActionResult MoveFile(Session session)
        => session.BootstrapAndRun<Actions.IO.MoveFileAction>();

    [CustomAction]
    public static ActionResult MoveFileForce(Session session)
        => session.BootstrapAndRun<Actions.IO.MoveFileForceAction>();

    [CustomAction]
    public static ActionResult CopyFile(Session session)
        => session.BootstrapAndRun<Actions.IO.CopyFileAction>();

    [CustomAction]
    public static ActionResult CopyFileForce(Session session)
        => session.BootstrapAndRun<Actions.IO.CopyFileForceAction>();

    [CustomAction]
    public static ActionResult RemoveFile(Session session)
        => session.BootstrapAndRun<Actions.IO.RemoveFileAction>();

    [CustomAction]
    public static ActionResult EnsureFolderExists(Session session)
        => session.BootstrapAndRun<Actions.IO.EnsureFolderExistsAction>();

    [CustomAction]
    public static ActionResult WriteFile(Session session)
        => session.BootstrapAndRun<Actions.IO.WriteFileAction>();

    [CustomAction]
    public static ActionResult LaunchProcess(Session session)
        => session.BootstrapAndRun<LaunchProcessAction>();

    [CustomAction]
    public static ActionResult KillProcess(Session session)
        => session.BootstrapAndRun<KillProcessAction>();

    [CustomAction]
    public static ActionResult RemoveFolder(Session session)
        => session.BootstrapAndRun<Actions.IO.RemoveFolderAction>();

    [CustomAction]
    public static ActionResult DeleteRegistryKey(Session session)
        => session.BootstrapAndRun<DeleteRegistryKeyAction>();

    [CustomAction]
    public static ActionResult RequestProtectionBypass(Session session)
        => session.BootstrapAndRun<RequestProtectionBypassAction>();

    [CustomAction]
    public static ActionResult CheckIsServerOs(Session session)
        => session.BootstrapAndRun<CheckIsServerOsAction>();

    [CustomAction]
    public static ActionResult InitializeExecutionFolder(Session session)
        => session.BootstrapAndRun<InitializeExecutionFolderAction>();

    [CustomAction]
    public static ActionResult CleanupExecutionFolder(Session session)
        => session.BootstrapAndRun<CleanupExecutionFolderAction>();

    [CustomAction]
    public static ActionResult InitializeNeedRebootFromDeferred(Session session)
        => session.BootstrapAndRun<InitializeNeedRebootFromDeferredAction>();

    [CustomAction]
    public static ActionResult InitializeNeedRebootFromSession(Session session)
        => session.BootstrapAndRun<InitializeNeedRebootFromSessionAction>();

    /// <summary>
    /// The channel entry points run as separate calls, each with its own container. Singleton
    /// services are not shared between them, so anything one call must hand to a later one has to
    /// go through session properties or the file system.
    /// </summary>
    [CustomAction]
    public static ActionResult CreateCommunicationChannel(Session session)
        => session.BootstrapAndRun<CreateCommunicationChannelAction>();

    [CustomAction]
    public static ActionResult DestroyCommunicationChannel(Session session)
        => session.BootstrapAndRun<DestroyCommunicationChannelAction>();

    [CustomAction]
    public static ActionResult OpenCommunicationChannel(Session session)
        => session.BootstrapAndRun<OpenCommunicationChannelAction>();

    [CustomAction]
    public static ActionResult WriteMessage(Session session)
        => session.BootstrapAndRun<WriteMessageAction>();

    [CustomAction]
    public static ActionResult ReadMessage(Session session)
        => session.BootstrapAndRun<ReadMessageAction>();

    [CustomAction]
    public static ActionResult InitializeSystemBootTime(Session session)
        => session.BootstrapAndRun<InitializeSystemBootTimeAction>();

    /// <summary>
    /// Evaluated once, on first use of the class. Assembly.Location is an empty string when the
    /// assembly was loaded from bytes rather than from a file.
    /// </summary>
    public static string AssemblyLocation { get; } = typeof(CustomActions).Assembly.Location;
}
