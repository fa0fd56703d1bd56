/*
 * Builds a new dependency container for each custom action call and runs one action through it.
 * BootstrapAndRun registers the session, wrapped in a SessionFacade, and a fixed set of singleton
 * services, then adds the requested action type as the ICustomAction. Any service modules passed
 * by the caller are added after that, and then the registry is built. The action is resolved and
 * executed while the registry is alive, and the registry is disposed when the method returns. An
 * exception thrown during building, resolving or executing is logged to the raw session and
 * becomes ActionResult.Failure, so it does not reach Windows Installer.
 */
using System;
using Calvotor.Sdk.Setup.Actions.Actions;
using Calvotor.Sdk.Setup.Actions.Actions.Binary;
using Calvotor.Sdk.Setup.Actions.Actions.Communication;
using Calvotor.Sdk.Setup.Actions.Actions.Debug;
using Calvotor.Sdk.Setup.Actions.Actions.IO;
using Calvotor.Sdk.Setup.Actions.Actions.Process;
using Calvotor.Sdk.Setup.Actions.Actions.Registry;
using Calvotor.Sdk.Setup.Actions.IoC;
using Calvotor.Sdk.Setup.Actions.IO;
using Calvotor.Sdk.Setup.Actions.Interop;
using Calvotor.Sdk.Setup.Actions.Process;
using Calvotor.Sdk.Setup.Actions.Reboot;
using Calvotor.Sdk.Setup.Actions.Runtime;
using Calvotor.Sdk.Setup.Actions.SecurityCenter;
using Calvotor.Sdk.Setup.Actions.SelfProtection;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.MinIoC;
using WixSharp;

namespace Calvotor.Sdk.Setup.Actions;

public static class ActionBootstrapper
{
    public static ActionResult BootstrapAndRun<TAction>(this Session session, params IServiceModule[] serviceModules) where TAction : class, ICustomAction
    {
        // A null session is rejected before the try block, so this is the one failure that escapes
        // as an exception instead of becoming ActionResult.Failure.
        if (session is null)
        {
            throw new ArgumentNullException(nameof(session));
        }

        try
        {
            var builder = new ServiceRegistryBuilder();

            builder.AddToRegistry(
                ServiceModule.Create(
                    registrar
                        =>
                    {
                        // The session is registered as a ready-made instance, so every service
                        // that asks for ISession gets this same wrapper with its timestamped log
                        // prefix.
                        registrar.RegisterInstance(
                            typeof(ISession), session.Decorate());
                        
                        registrar.RegisterSingleton<ILogger, SessionLogger>();
                        registrar.RegisterSingleton<IPropertiesResolver, PropertiesResolver>();
                        registrar.RegisterSingleton<IBinaryResolver, BinaryResolver>();
                        registrar.RegisterSingleton<IProcessLauncher, ProcessLauncher>();
                        registrar.RegisterSingleton<System.IO.Abstractions.IFileSystem, System.IO.Abstractions.FileSystem>();
                        registrar.RegisterSingleton<IFileSystemManager, FileSystemManager>();
                        registrar.RegisterSingleton<ILongPathHelper, LongPathHelper>();
                        registrar.RegisterSingleton<IRestartManager, RestartManager>();
                        registrar.RegisterSingleton<IRestartManagerLogger, RestartManagerLogger>();
                        registrar.RegisterSingleton<ISelfProtectionManager, SelfProtectionManager>();
                        registrar.RegisterSingleton<ICheckDllManager, CheckDllManager>();
                        registrar.RegisterSingleton<INeedRebootProvider, NeedRebootManager>();
                        registrar.RegisterSingleton<INeedRebootSetter, NeedRebootManager>();
                        registrar.RegisterSingleton<ICommunicationChannelResolver, CommunicationChannelResolver>();
                        registrar.RegisterSingleton<IOsVersion, OsVersion>();
                        registrar.RegisterSingleton<IWscServiceStateProvider, WscServiceStateProvider>();
                        registrar.RegisterSingleton<IWscRelatedCommandExecutor, WscRelatedCommandExecutor>();
                        
                        // The action type is registered under ICustomAction, which SessionLogger
                        // also resolves to read the operation name for each log line.
                        registrar.RegisterSingleton<ICustomAction, TAction>();
                    }));

            // A null params array is skipped. Otherwise each extra module is added after the
            // built-in one, in array order.
            if (serviceModules is not null)
            {
                foreach (var serviceModule in serviceModules)
                {
                    builder.AddToRegistry(serviceModule);
                }
            }

            using var serviceRegistry = builder.Build();
            // If resolution yields null, the coalescing falls back to Failure instead of throwing.
            return serviceRegistry.GetInstance<ICustomAction>()?.Execute() ?? ActionResult.Failure;
        }
        catch (Exception ex)
        {
            // This logs through the raw Session rather than the container's logger, because the
            // failure may have happened before the container existed.
            session.Log("Unhandled Bootstrapper exception: {0}", ex);
            return ActionResult.Failure;
        }
    }
    
    private static SessionFacade Decorate(this Session session)
    {
        return new SessionFacade(session);
    }
}
