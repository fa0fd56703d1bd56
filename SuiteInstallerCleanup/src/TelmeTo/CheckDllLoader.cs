using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using Calvotor.Aura.Common.Services;
using Foundation.Annotations;
using Foundation.Common;
using NLog;
using Suite.Installer.Cleanup.Interop;

namespace Suite.Installer.Cleanup.TelmeTo
{
    /// <summary>
    /// Loads the check library from the engine's installation folder, so that the native calls
    /// into it find it loaded.
    /// </summary>
    internal sealed class CheckDllLoader : ICheckDllLoader
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly IEngineInstallationPathProvider _engineInstallationPathProvider;

        public CheckDllLoader(IEngineInstallationPathProvider engineInstallationPathProvider)
        {
            Check.NotNull(engineInstallationPathProvider, nameof(engineInstallationPathProvider));

            _engineInstallationPathProvider = engineInstallationPathProvider;
        }

        public bool TryLoad(out IDisposable library)
        {
            library = null;
            var path = Path.Combine(_engineInstallationPathProvider.GetInstallationPath(), NativeMethods.CheckDll);
            if (!File.Exists(path))
            {
                Logger.Info("Check library {0} not found", path);
                return false;
            }

            var module = NativeMethods.LoadLibrary(path);
            if (module == IntPtr.Zero)
            {
                Logger.Warn(new Win32Exception(Marshal.GetLastWin32Error()), "Failed to load {0}", path);
                return false;
            }

            library = Disposable.Create(() => NativeMethods.FreeLibrary(module));
            return true;
        }
    }
}
