/*
 * Owns a service control manager or service handle and closes it with CloseServiceHandle when
 * released. ServiceUtility checks for this exact type before passing a handle to most of its
 * native service calls.
 */
using System.Reflection;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;

namespace Calvotor.Sdk.Setup.Actions.Interop
{
    [SecurityCritical]
    [SecurityPermission(SecurityAction.InheritanceDemand, UnmanagedCode = true)]
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal sealed class SafeServiceHandle
        : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>Initializes a new instance of the <see cref="SafeServiceHandle"/> class.</summary>
        /// <remarks>This is for PInvoke marshaling only.</remarks>
        private SafeServiceHandle()
            : this(true)
        {
        }

        /// <summary>
        /// Passing ownsHandle false wraps a handle without closing it on dispose.
        /// </summary>
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
        public SafeServiceHandle(bool ownsHandle)
            : base(ownsHandle)
        {
        }

        [SecurityCritical]
        protected override bool ReleaseHandle()
        {
            // The base class treats zero and -1 as invalid, so ReleaseHandle runs only for a real
            // handle.
            return NativeMethods.CloseServiceHandle(handle);
        }
    }
}
