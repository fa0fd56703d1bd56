/*
 * Holds a registration handle for change notifications and ends the registration with
 * WscUnRegisterChanges when released.
 */
using System.Runtime.CompilerServices;
using Microsoft.Win32.SafeHandles;

namespace Calvotor.Sdk.Setup.Actions.Interop
{
    internal sealed class SafeWscCallbackRegistrationHandle
        : SafeHandleMinusOneIsInvalid
    {
        public SafeWscCallbackRegistrationHandle()
            : this(true)
        {
        }

        public SafeWscCallbackRegistrationHandle(bool ownsHandle)
            : base(ownsHandle)
        {
        }

        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        protected override bool ReleaseHandle()
        {
            // Release counts as successful only when WscUnRegisterChanges returns zero. Unlike the
            // zero-or-minus-one handles here, only -1 marks this handle invalid.
            return NativeMethods.WscUnRegisterChanges(handle) == 0;
        }
    }
}
