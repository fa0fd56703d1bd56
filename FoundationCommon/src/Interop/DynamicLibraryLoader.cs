using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Foundation.Annotations;
using Microsoft.Extensions.Logging;

namespace Foundation.Common.Interop
{
    /// <summary>
    /// Loads a native library from the path a subclass gives, so its exports resolve from there
    /// rather than from the search path; disposing what <see cref="Load"/> gives unloads it.
    /// </summary>
    public abstract class DynamicLibraryLoader
    {
        private const uint LOAD_WITH_ALTERED_SEARCH_PATH = 0x00000008;

        private readonly ILogger _logger;

        protected DynamicLibraryLoader(ILogger logger)
        {
            _logger = Check.NotNull(logger, nameof(logger));
        }

        protected abstract string LibraryPath { get; }

        /// <summary>
        /// Off Windows there is no LoadLibraryEx: nothing is loaded here, the runtime resolves the
        /// DllImports by name, and disposing the result does nothing.
        /// </summary>
        /// <exception cref="Win32Exception">The library cannot be loaded.</exception>
        public IDisposable Load()
        {
            var path = LibraryPath;
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                _logger.LogDebug("Not loading {path}: its imports resolve by name on this system", path);
                return Disposable.Create(() => { });
            }

            _logger.LogDebug("Loading {path}", path);

            IntPtr module;
            try
            {
                module = LoadLibraryEx(path, IntPtr.Zero, LOAD_WITH_ALTERED_SEARCH_PATH);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                throw new Win32Exception(120, $"'{path}' cannot be loaded on this system: {e.Message}");
            }

            if (module == IntPtr.Zero)
            {
                var error = Marshal.GetLastWin32Error();
                _logger.LogError("Loading {path} failed with {error}", path, error);
                throw new Win32Exception(error);
            }

            return new LoadedLibrary(module, path, _logger);
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibraryEx(string fileName, IntPtr file, uint flags);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool FreeLibrary(IntPtr module);

        private sealed class LoadedLibrary : IDisposable
        {
            private readonly string _path;
            private readonly ILogger _logger;
            private IntPtr _module;

            public LoadedLibrary(IntPtr module, string path, ILogger logger)
            {
                _module = module;
                _path = path;
                _logger = logger;
            }

            public void Dispose()
            {
                var module = System.Threading.Interlocked.Exchange(ref _module, IntPtr.Zero);
                if (module != IntPtr.Zero && !FreeLibrary(module))
                {
                    _logger.LogWarning("Unloading {path} failed with {error}", _path, Marshal.GetLastWin32Error());
                }
            }
        }
    }
}
