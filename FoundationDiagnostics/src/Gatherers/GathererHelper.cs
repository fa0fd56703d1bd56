/*
 * Builds indented text reports of Windows service and process state, and runs shell commands whose
 * output goes to a callback. Each Get method creates a LevelElement named after the service or
 * process. It then hands that element to the matching Print extension, which adds one child line
 * per property. Properties that Windows refuses to read are written as "Unknown" so the rest of
 * the report still appears.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceProcess;
using System.Text;
using Foundation.Annotations;
using Foundation.Common.Extensions;

namespace Foundation.Diagnostics.Gatherers {
    public static class GathererHelper {
        public static LevelElement GetServiceState(string serviceName) {
            using (var sc = new ServiceController(serviceName)) {
                // ServiceController does not check the name when it is constructed. Reading Status
                // inside PrintServiceState throws InvalidOperationException for a missing service,
                // so the element is built inside the try.
                try {
                    var element = new LevelElement(serviceName);
                    element.PrintServiceState(sc);

                    return element;
                } catch (InvalidOperationException) {
                    // The implicit conversion turns this string into a LevelElement with no
                    // children.
                    return serviceName + " not found";
                }
            }
        }

        /// <summary>
        /// As an iterator, this runs nothing until enumeration starts, and an unmatched name yields
        /// nothing. The finally disposes every fetched Process only when enumeration ends or the
        /// enumerator is disposed, so callers must do one or the other.
        /// </summary>
        public static IEnumerable<LevelElement> GetProcessState(string name) {
            var processes = Process.GetProcessesByName(name);
            try {
                foreach (var process in processes) {
                    var element = new LevelElement(process.ProcessName);
                    element.PrintProcessState(process);

                    yield return element;
                }
            } finally {
                processes.DisposeAll();
            }
        }

        public static void PrintServiceState(this LevelElement element, ServiceController sc) {
            Check.NotNull(element, nameof(element));
            Check.NotNull(sc, nameof(sc));

            element.AddSubElement($"ServiceState: {sc.Status}");
            string type;
            try {
                // StartType can throw Win32Exception when the service configuration cannot be
                // queried; the line then reads "ServiceStartMode: Unknown".
                type = sc.StartType.ToString();
            } catch (System.ComponentModel.Win32Exception) {
                type = "Unknown";
            }
            element.AddSubElement("ServiceStartMode: " + type);
            element.AddSubElement($"ServiceType: {sc.ServiceType}");
        }

        public static void PrintProcessState(this LevelElement element, Process process) {
            Check.NotNull(element, nameof(element));
            Check.NotNull(process, nameof(process));

            element.AddSubElement($"Id: {process.Id}");
            string location;
            try {
                // MainModule throws Win32Exception when the process's module list cannot be read,
                // so the location falls back to "Unknown".
                location = process.MainModule.FileName;
            } catch (System.ComponentModel.Win32Exception) {
                location = "Unknown";
            }
            element.AddSubElement("- Location: " + location);
        }

        public static void PrintCmdExecuteOutput(string command, Action<string> printAction) {
            Check.NotNull(printAction, nameof(printAction));
            printAction("Executing cmd: " + command + "\r\n");

            // Standard error is redirected and read without a handler, so its lines are dropped.
            var psi = new ProcessStartInfo("cmd.exe", "/c " + command) {CreateNoWindow = true, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true};
            psi.StandardOutputEncoding = Encoding.UTF8;
            using (var process = Process.Start(psi)) {
                process.OutputDataReceived += (sender, args1) => printAction(args1.Data);
                process.BeginOutputReadLine();
                // Standard error is still read asynchronously so its pipe is drained and the child
                // cannot stall on a full buffer.
                process.BeginErrorReadLine();
                // The parameterless WaitForExit also waits for the asynchronous readers to reach
                // end of stream, so every line reaches printAction before disposal. The last event
                // carries null Data, and printAction receives that null too.
                process.WaitForExit();
            }
        }
    }
}
