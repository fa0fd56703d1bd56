/*
 * Starts DaldaTro.Diagnostics.exe from the folder of the executing assembly, with the runas verb
 * and the argument fullMode=false, and does not wait for it to exit.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Suite.Installer.Bootstrapper.Services
{
    internal sealed class DiagnosticsLauncher : IDiagnosticsLauncher
    {
        public void Launch()
        {
            Assembly currAssembly = Assembly.GetExecutingAssembly();
            string folder = Path.GetDirectoryName(currAssembly.Location);

            const string fileName = "DaldaTro.Diagnostics.exe";
            string diagnosticsPath = Path.Combine(folder, fileName);

            ProcessStartInfo processStartInfo = new ProcessStartInfo();
            processStartInfo.FileName = diagnosticsPath;
            processStartInfo.Verb = "runas";
            processStartInfo.Arguments = "fullMode=false";

            // Disposing only releases the Process handle, and the started program keeps running;
            // any exception from Process.Start reaches the caller.
            using (Process.Start(processStartInfo))
            {
            }
        }
    }
}
