/*
 * Wraps the Win32 service control manager calls used to open, create, delete, query and
 * reconfigure services and drivers. Callers first get a manager handle from OpenSCManager, then
 * pass it to OpenService or CreateService to get a service handle, which the remaining methods
 * take. Most methods reject handles that are not SafeServiceHandle. Each failed native call
 * becomes an OperationFailedException wrapping the last Win32 error, and an invalid returned
 * handle is disposed before the throw.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Calvotor.Sdk.Setup.Actions.Interop
{
    public static class ServiceUtility
    {
        public static SafeHandle OpenSCManager(SCManagerAccessRights accessRights)
        {
            // Null machine and database names select the local machine's default service database.
            var handle = NativeMethods.OpenSCManager(null, null, (NativeMethods.SCManagerAccessRights)accessRights);
            if (handle.IsInvalid)
            {
                handle.Dispose();
                throw new OperationFailedException(
                    "Failed to open service manager.",
                    new Win32Exception());
            }

            return handle;
        }

        /// <summary>
        /// Arguments are checked in a fixed order: first a wrong handle type, then a null name,
        /// then a blank name. Each check throws before any native call.
        /// </summary>
        public static SafeHandle OpenService(SafeHandle scmHandle, string name, ServiceAccessRights accessRights)
        {
            var scm = GetSafeServiceHandle(scmHandle, nameof(scmHandle));
            if (name is null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("Please specify a valid service name.", nameof(name));
            }

            var handle = NativeMethods.OpenService(scm, name, (NativeMethods.ServiceAccessRights)accessRights);
            if (handle.IsInvalid)
            {
                handle.Dispose();
                throw new OperationFailedException(
                    "Failed to open service or driver.",
                    new Win32Exception());
            }

            return handle;
        }

        /// <summary>
        /// Unlike the other calls here, this method passes the handle on without the
        /// SafeServiceHandle type check.
        /// </summary>
        public static ServiceStatus QueryServiceStatus(SafeHandle serviceHandle)
        {
            var raw = new NativeMethods.ServiceStatusProcess();
            // The size given to the native call is the marshaled size of one struct, so the call
            // fills exactly one ServiceStatusProcess.
            var processSize = Marshal.SizeOf<NativeMethods.ServiceStatusProcess>(raw);
            if (!NativeMethods.QueryServiceStatusEx(serviceHandle, NativeMethods.ServiceInformationLevel.ScStatusProcessInfo, ref raw, processSize, out var _))
            {
                throw new OperationFailedException(
                    "Failed to query service or driver status.",
                    new Win32Exception());
            }
            return new ServiceStatus(raw);
        }

        public static SafeHandle CreateService(
            SafeHandle scmHandle,
            string displayName,
            string binaryPath,
            ServiceAccessRights desiredAccess,
            ServiceType serviceType,
            ServiceStartType startType,
            ServiceErrorControlType errorControl,
            string loadOrderGroup,
            uint? tagId = null,
            string[] dependencies = null,
            string startName = null,
            string password = null)
        {
            var scm = GetSafeServiceHandle(scmHandle, nameof(scmHandle));
            // When tagId has a value, it is passed by reference so the native call can write a tag
            // into newTagId. Without a value, null is passed and no tag is requested.
            var newTagId = tagId ?? 0;
            // displayName is passed as both the service name and the display name.
            var handle = tagId.HasValue
                ? NativeMethods.CreateService(
                    scm,
                    displayName,
                    displayName,
                    (NativeMethods.ServiceAccessRights)desiredAccess,
                    (NativeMethods.ServiceType)serviceType,
                    (NativeMethods.ServiceStartType)startType,
                    (NativeMethods.ServiceErrorControlType) errorControl,
                    binaryPath,
                    loadOrderGroup,
                    ref newTagId,
                    dependencies,
                    startName,
                    password)
                : NativeMethods.CreateService(
                    scm,
                    displayName,
                    displayName,
                    (NativeMethods.ServiceAccessRights)desiredAccess,
                    (NativeMethods.ServiceType)serviceType,
                    (NativeMethods.ServiceStartType)startType,
                    (NativeMethods.ServiceErrorControlType) errorControl,
                    binaryPath,
                    loadOrderGroup,
                    null,
                    dependencies,
                    startName,
                    password);
            // An invalid handle is disposed before the throw, so the caller never receives one.
            if (handle.IsInvalid)
            {
                handle.Dispose();
                throw new OperationFailedException(
                    "Failed to install service or driver.",
                    new Win32Exception());
            }

            return handle;
        }

        public static void DeleteService(SafeHandle serviceHandle)
        {
            var serviceHandleEx = GetSafeServiceHandle(serviceHandle, nameof(serviceHandle));
            if (!NativeMethods.DeleteService(serviceHandleEx))
            {
                throw new OperationFailedException(
                    "Failed to delete service or driver.",
                    new Win32Exception());
            }
        }

        /// <summary>
        /// Marshals any struct into unmanaged memory and passes its address to ChangeServiceConfig2
        /// for the given info level. The caller must choose a struct whose layout matches that
        /// level.
        /// </summary>
        public static void ChangeServiceConfig2<T>(
            SafeHandle serviceHandle,
            ServiceConfigOption infoLevel, in T info)
            where T: struct
        {
            var serviceHandleEx = GetSafeServiceHandle(serviceHandle, nameof(serviceHandle));
            
            // The buffer is sized from the marshaled layout of info and freed in the finally
            // block, whether the native call succeeds or throws.
            var infoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(info));
            try
            {
                // fDeleteOld is false because the buffer was just allocated and holds no earlier
                // structure to free.
                Marshal.StructureToPtr(info, infoPtr, fDeleteOld: false);
                if (!NativeMethods.ChangeServiceConfig2(
                        serviceHandleEx,
                        (NativeMethods.ServiceConfigOption)infoLevel,
                        infoPtr))
                {
                    throw new OperationFailedException(
                        "Failed to change service config",
                        new Win32Exception());
                }
            }
            finally
            {
                Marshal.FreeHGlobal(infoPtr);
            }
            
        }

        /// <summary>
        /// Builds the native failure-actions structure from info. It writes an array of ScAction
        /// entries to unmanaged memory, then fills the outer structure that points at that array
        /// and passes it through ChangeServiceConfig2.
        /// </summary>
        public static void SetServiceFailureActions(
            SafeHandle serviceHandle,
            ServiceFailureActionsInfo info)
        {
            if (info is null)
            {
                throw new ArgumentNullException(nameof(info));
            }
            // One contiguous block holds all the ScAction entries, sized as the entry size times
            // Actions.Count.
            var actionsPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeMethods.ScAction)) * info.Actions.Count);
            try
            {
                for (var i = 0; i < info.Actions.Count; i++)
                {
                    var rawAction = new NativeMethods.ScAction();
                    var action = info.Actions[i];
                    rawAction.Type = (NativeMethods.ScActionType)action.Type;
                    var delayMilliseconds = action.Delay.TotalMilliseconds;
                    // Delay is converted to whole milliseconds, so 1.5 seconds becomes 1500. A
                    // negative value or one past the uint range makes Convert.ToUInt32 throw
                    // OverflowException.
                    rawAction.Delay = Convert.ToUInt32(delayMilliseconds);

                    // Entry i is written at i times the entry size, so with 8-byte entries, entry
                    // 2 starts at byte 16.
                    Marshal.StructureToPtr(rawAction, actionsPtr + i * Marshal.SizeOf(typeof(NativeMethods.ScAction)), fDeleteOld: false);
                }

                var rawInfo = new NativeMethods.ServiceFailureActions();
                // ResetPeriod is converted to seconds, so a one-day period becomes 86400.
                var resetPeriodSeconds = info.ResetPeriod.TotalSeconds;
                rawInfo.ResetPeriod = Convert.ToUInt32(resetPeriodSeconds);
                rawInfo.RebootMessage = info.RebootMessage;
                rawInfo.Command = info.Command;
                rawInfo.ActionsCount = Convert.ToUInt32(info.Actions.Count);
                rawInfo.Actions = actionsPtr;

                // The handle type is checked inside ChangeServiceConfig2, after the array is
                // filled. A bad handle still reaches the finally block, which frees the array.
                ChangeServiceConfig2(serviceHandle, ServiceConfigOption.SERVICE_CONFIG_FAILURE_ACTIONS, rawInfo);
            }
            finally
            {
                // The array is freed only after ChangeServiceConfig2 returns, because the native
                // structure points into this block until then.
                Marshal.FreeHGlobal(actionsPtr);
            }

        }

        /// <summary>
        /// Casts to SafeServiceHandle or throws ArgumentException naming the parameter, so the
        /// native calls always get a SafeServiceHandle.
        /// </summary>
        private static SafeServiceHandle GetSafeServiceHandle(SafeHandle handle, string paramName)
        {
            if (handle is not SafeServiceHandle safeServiceHandle)
            {
                throw new ArgumentException($"{paramName} should be instance of SafeServiceHandle");
            }

            return safeServiceHandle;
        }
    }
}
