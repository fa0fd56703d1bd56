using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Calvotor.Sdk.Setup.Actions.Interop
{
    /// <summary>
    /// Safe handle to a module that is loaded by the LoadLibrary function
    /// and not by the system loader has been initialized (such as resource DLLs).
    /// </summary>
    public sealed class SafeLoadLibrary
        : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// With this flag the module is mapped for its resources only; DllMain is not run and
        /// dependencies are not loaded.
        /// </summary>
        private const uint LOAD_LIBRARY_AS_DATAFILE = 0x2;

        internal SafeLoadLibrary()
            : base(true)
        {
        }

        /// <summary>
        /// Wraps a handle obtained elsewhere; when ownsHandle is false, disposing does not free the
        /// module.
        /// </summary>
        internal SafeLoadLibrary(IntPtr existingHandle, bool ownsHandle)
            : base(ownsHandle)
        {
            SetHandle(existingHandle);
        }

        /// <summary>
        /// Maps the specified executable module into the address space of the calling process.
        /// </summary>
        /// <param name="library">The name of the module</param>
        /// <param name="asDataFile">
        /// If this parameter is true, the system does not call DllMain for process and thread initialization
        /// and termination. Also, the system does not load additional executable modules that are referenced
        /// by the specified module.
        /// </param>
        /// <returns>The handle to the module; invalid if the library could not be loaded</returns>
        public static SafeLoadLibrary LoadLibrary(string library, bool asDataFile)
        {
            if (library is null)
                throw new ArgumentNullException(nameof(library));

            // The marshaller returns a SafeLoadLibrary even when loading fails, so the caller must
            // check IsInvalid.
            var handle = NativeMethods.LoadLibraryExW(library, IntPtr.Zero, asDataFile ? LOAD_LIBRARY_AS_DATAFILE : 0);
            // Marking a failed handle invalid keeps ReleaseHandle from calling FreeLibrary on a
            // null module.
            if (handle.IsInvalid)
                handle.SetHandleAsInvalid();
            return handle;
        }

        /// <summary>
        /// On success the caller owns the handle and must dispose it.
        /// </summary>
        public static bool TryLoadLibrary(string library, bool asDataFile, out SafeLoadLibrary handle)
        {
            if (library is null)
                throw new ArgumentNullException(nameof(library));

            handle = LoadLibrary(library, asDataFile);
            if (!handle.IsInvalid)
                return true;
            handle.Dispose();
            return false;
        }


        /// <summary>
        /// Checks whether the specified function exists in the dynamic link library
        /// </summary>
        /// <param name="library">The name of the module</param>
        /// <param name="methodName">The function name, represented as string</param>
        /// <returns>true if the method exists within the library</returns>
        public static bool MethodExists(string library, string methodName)
        {
            if (library is null)
                throw new ArgumentNullException(nameof(library));

            // This loads with DllMain running, so checking for a function can run the library's
            // startup code.
            var handle = LoadLibrary(library, asDataFile: false);
            if (handle.IsInvalid)
                return false;
            // The handle is not disposed here; the module stays loaded until the finalizer
            // releases it.
            return NativeMethods.GetProcAddress(handle, methodName) != IntPtr.Zero;
        }

        /// <summary>
        /// Loads the dll specified, and checks if load was successfull.
        /// Disposes the handle after check
        /// </summary>
        /// <param name="library">Path to library</param>
        /// <returns>True if load was successfull, False otherwise</returns>
        public static bool EnsureLibraryLoaded(string library)
        {
            if (library is null)
                throw new ArgumentNullException(nameof(library));

            // A full load is done just to prove that the library and its dependencies resolve, and
            // it is unloaded straight away.
            using var libraryHandle = LoadLibrary(library, asDataFile: false);
            return !libraryHandle.IsInvalid;
        }

        /// <summary>
        /// When overridden in a derived class, executes the code required to free the handle.
        /// </summary>
        /// <returns>
        /// true if the handle is released successfully; otherwise, in the event of a catastrophic failure, false.
        /// In this case, it generates a ReleaseHandleFailed Managed Debugging Assistant.
        /// </returns>
        protected override bool ReleaseHandle()
        {
            return NativeMethods.FreeLibrary(handle);
        }
    }
}
