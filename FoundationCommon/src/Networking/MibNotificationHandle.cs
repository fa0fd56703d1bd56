using System;
using System.Runtime.InteropServices;

namespace Foundation.Common.Networking
{
    /// <summary>
    /// A registration for MIB change notifications; releasing it cancels the registration. It keeps
    /// the native callback alive, and the caller's context reachable, while it is registered.
    /// </summary>
    internal sealed class MibNotificationHandle : SafeHandle
    {
        private GCHandle context;

        internal MibNotificationHandle(object context, IpHelperNative.ChangeCallback callback)
            : base(IntPtr.Zero, true)
        {
            Callback = callback;
            if (context != null)
            {
                this.context = GCHandle.Alloc(context);
            }
        }

        internal IpHelperNative.ChangeCallback Callback { get; }

        internal IntPtr Context => context.IsAllocated ? GCHandle.ToIntPtr(context) : IntPtr.Zero;

        public override bool IsInvalid => handle == IntPtr.Zero;

        internal delegate int Registration(ushort family, IpHelperNative.ChangeCallback callback, IntPtr callerContext, bool initialNotification, out IntPtr notificationHandle);

        /// <summary>
        /// Registers through the given native call; a failed call frees the context and throws.
        /// Where the system has no IP helper (Mono off Windows), the handle stays unregistered and
        /// no notification comes.
        /// </summary>
        internal static MibNotificationHandle Register(Registration register, System.Net.Sockets.AddressFamily family, IpHelperNative.ChangeCallback callback, object context, bool initialNotification)
        {
            var result = new MibNotificationHandle(context, callback);
            int error;
            IntPtr notificationHandle;
            try
            {
                error = register((ushort)family, result.Callback, result.Context, initialNotification, out notificationHandle);
            }
            catch (Exception exception) when (exception is DllNotFoundException || exception is EntryPointNotFoundException)
            {
                return result;
            }

            if (error != IpHelperNative.NO_ERROR)
            {
                result.Dispose();
                IpHelperNative.Check(error);
            }

            result.SetHandle(notificationHandle);
            return result;
        }

        protected override bool ReleaseHandle()
        {
            var error = handle != IntPtr.Zero ? IpHelperNative.CancelMibChangeNotify2(handle) : IpHelperNative.NO_ERROR;
            if (context.IsAllocated)
            {
                context.Free();
            }

            return error == IpHelperNative.NO_ERROR;
        }

        protected override void Dispose(bool disposing)
        {
            // A handle that never got registered is not released by the base class, but its context
            // still has to be freed.
            if (IsInvalid && context.IsAllocated)
            {
                context.Free();
            }

            base.Dispose(disposing);
        }
    }
}
