// Stand-in for the WiX Burn engine's host side (the bundle's native engine, mbahost): it extracts
// the bootstrapper application with the bundle's BootstrapperApplicationData.xml into a temporary
// folder, loads it in its own AppDomain through BootstrapperCore's BootstrapperApplicationFactory,
// runs it, serves its requests on the engine thread and exits with the code the application quits
// with.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace BurnHost
{
    internal static class Program
    {
        private const string Usage =
            "usage: BurnHost <bootstrapper application folder> <BootstrapperApplicationData.xml> " +
            "[/install|/repair|/modify|/uninstall] [/quiet|/passive] [/norestart] [/state <folder>]";

        private static int Main(string[] args)
        {
            if (args.Length < 2 || !Directory.Exists(args[0]) || !File.Exists(args[1]))
            {
                Console.Error.WriteLine(Usage);
                return 87; // ERROR_INVALID_PARAMETER
            }

            var options = args.Skip(2).Select(arg => arg.TrimStart('/', '-').ToLowerInvariant()).ToList();
            var action = options.Contains("uninstall") ? LaunchAction.Uninstall
                : options.Contains("repair") ? LaunchAction.Repair
                : options.Contains("modify") ? LaunchAction.Modify
                : LaunchAction.Install;
            var display = options.Contains("quiet") ? Display.None
                : options.Contains("passive") ? Display.Passive
                : Display.Full;
            var restart = options.Contains("norestart") ? Restart.Never : Restart.Prompt;
            var stateIndex = options.IndexOf("state");
            var stateFolder = stateIndex >= 0 && stateIndex + 3 < args.Length
                ? args[stateIndex + 3]
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BurnHost");

            var bundle = Bundle.Load(Path.GetFullPath(args[1]));
            var registration = new Registration(stateFolder, bundle.Id);

            // Burn extracts the application's payloads and the bundle data to a folder of its own.
            var baFolder = Path.Combine(Path.GetTempPath(), bundle.Id.ToString("B"), ".ba");
            CopyFolder(Path.GetFullPath(args[0]), baFolder);
            File.Copy(args[1], Path.Combine(baFolder, "BootstrapperApplicationData.xml"), true);

            var engine = new Engine(bundle, registration);
            engine.SetBuiltInVariables(Path.GetFullPath(args[1]), Path.GetDirectoryName(baFolder)!);
            var domain = AppDomain.CreateDomain("BootstrapperApplication", null, new AppDomainSetup
            {
                ApplicationBase = baFolder,
                ConfigurationFile = Path.Combine(baFolder, "BootstrapperCore.config")
            });
            try
            {
                var factory = (IBootstrapperApplicationFactory)domain.CreateInstanceAndUnwrap(
                    typeof(BootstrapperApplicationFactory).Assembly.FullName,
                    typeof(BootstrapperApplicationFactory).FullName);
                var command = CreateCommand(action, display, restart);
                engine.Log(LogLevel.Standard, $"Launching the bootstrapper application: {action}, display {display}, restart {restart}.");
                var application = factory.Create(engine, ref command);
                var exitCode = engine.Run(application);
                engine.Log(LogLevel.Standard, $"Exit code: 0x{exitCode:X8}.");
                return exitCode;
            }
            finally
            {
                AppDomain.Unload(domain);
                Directory.Delete(Path.GetDirectoryName(baFolder)!, true);
            }
        }

        /// <summary>
        /// The command Burn hands the application, with no command line of its own: the
        /// application would split one through shell32's CommandLineToArgvW.
        /// </summary>
        private static Command CreateCommand(LaunchAction action, Display display, Restart restart)
        {
            object command = new Command();
            SetField(command, "action", action);
            SetField(command, "display", display);
            SetField(command, "restart", restart);
            SetField(command, "resume", ResumeType.None);
            SetField(command, "relation", RelationType.None);
            return (Command)command;
        }

        private static void SetField(object target, string name, object value) =>
            typeof(Command).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(target, value);

        private static void CopyFolder(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (var file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
            }

            foreach (var folder in Directory.GetDirectories(source))
            {
                CopyFolder(folder, Path.Combine(target, Path.GetFileName(folder)));
            }
        }
    }
}
