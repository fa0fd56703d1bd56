using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Foundation.Common.Device
{
    /// <summary>
    /// Reads the system's device inventory (SetupAPI and the configuration manager).
    /// </summary>
    public static class DeviceManager
    {
        private static readonly Guid NetworkAdapterClass = new Guid("4d36e972-e325-11ce-bfc1-08002be10318");

        /// <summary>
        /// Lists only devices attached now.
        /// </summary>
        private const int DIGCF_PRESENT = 0x2;
        private const int SPDRP_DEVICEDESC = 0x0;
        private const int SPDRP_HARDWAREID = 0x1;
        private const int SPDRP_SERVICE = 0x4;
        private const int SPDRP_DRIVER = 0x9;
        private const int SPDRP_FRIENDLYNAME = 0xC;
        private const int CR_SUCCESS = 0;

        /// <summary>
        /// The network adapters present, with their driver and state; none where the system has
        /// no device inventory.
        /// </summary>
        public static IEnumerable<DeviceNodeInfo> EnumerateNetworkAdapters()
        {
            IntPtr devices;
            try
            {
                // Copied to a local because a static readonly field cannot be passed by ref.
                var classGuid = NetworkAdapterClass;
                devices = SetupDiGetClassDevs(ref classGuid, null, IntPtr.Zero, DIGCF_PRESENT);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                // Without setupapi.dll or the entry point, the sequence is empty instead of
                // failing.
                yield break;
            }

            // SetupDiGetClassDevs signals failure with INVALID_HANDLE_VALUE (-1), not with a null
            // handle.
            if (devices == new IntPtr(-1))
            {
                yield break;
            }

            try
            {
                // cbSize must hold the marshalled size before the first call, and the struct is
                // reused for every index. The IntPtr field makes this 32 bytes in a 64-bit process
                // and 28 in a 32-bit one.
                var data = new SP_DEVINFO_DATA { cbSize = Marshal.SizeOf(typeof(SP_DEVINFO_DATA)) };
                // Enumeration stops at the first index for which the API reports no device.
                for (var index = 0; SetupDiEnumDeviceInfo(devices, index, ref data); index++)
                {
                    var instanceId = new StringBuilder(1024);
                    SetupDiGetDeviceInstanceId(devices, ref data, instanceId, instanceId.Capacity, out _);
                    // Status and problem stay null unless the call succeeds, so an unknown state
                    // is never reported as zero.
                    var hasStatus = CM_Get_DevNode_Status(out var status, out var problem, data.DevInst, 0) == CR_SUCCESS;

                    yield return new DeviceNodeInfo(
                        instanceId.ToString(),
                        GetProperty(devices, ref data, SPDRP_DEVICEDESC),
                        GetProperty(devices, ref data, SPDRP_FRIENDLYNAME),
                        GetProperty(devices, ref data, SPDRP_HARDWAREID),
                        GetProperty(devices, ref data, SPDRP_SERVICE),
                        GetProperty(devices, ref data, SPDRP_DRIVER),
                        hasStatus ? status : (int?)null,
                        hasStatus ? problem : (int?)null);
                }
            }
            finally
            {
                // Disposing the iterator runs this finally, so the list is freed even when the
                // caller stops enumerating early.
                SetupDiDestroyDeviceInfoList(devices);
            }
        }

        private static string? GetProperty(IntPtr devices, ref SP_DEVINFO_DATA data, int property)
        {
            var buffer = new byte[2048];
            // A property that is absent, needs more than 2048 bytes, or is shorter than one UTF-16
            // character reads as null.
            if (!SetupDiGetDeviceRegistryProperty(devices, ref data, property, out _, buffer, buffer.Length, out var size) || size < 2)
            {
                return null;
            }

            // Text properties are UTF-16; a multi-string gives its first string.
            var text = Encoding.Unicode.GetString(buffer, 0, size);
            // For a multi-string "A\0B\0\0" this gives "A". A text without a terminator is
            // returned whole.
            var end = text.IndexOf('\0');
            return end >= 0 ? text.Substring(0, end) : text;
        }

        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr SetupDiGetClassDevs(ref Guid classGuid, string? enumerator, IntPtr parent, int flags);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiEnumDeviceInfo(IntPtr devices, int index, ref SP_DEVINFO_DATA data);

        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SetupDiGetDeviceInstanceId(IntPtr devices, ref SP_DEVINFO_DATA data, StringBuilder id, int size, out int requiredSize);

        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SetupDiGetDeviceRegistryProperty(IntPtr devices, ref SP_DEVINFO_DATA data, int property, out int propertyType, byte[] buffer, int bufferSize, out int requiredSize);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiDestroyDeviceInfoList(IntPtr devices);

        [DllImport("cfgmgr32.dll")]
        private static extern int CM_Get_DevNode_Status(out int status, out int problemNumber, int devInst, int flags);

        [StructLayout(LayoutKind.Sequential)]
        private struct SP_DEVINFO_DATA
        {
            /// <summary>
            /// Field order and types follow the native SP_DEVINFO_DATA layout.
            /// </summary>
            public int cbSize;
            public Guid ClassGuid;
            public int DevInst;
            public IntPtr Reserved;
        }
    }

    /// <summary>
    /// A device as the device inventory lists it.
    /// </summary>
    public sealed class DeviceNodeInfo
    {
        public DeviceNodeInfo(string instanceId, string? description, string? friendlyName, string? hardwareId, string? service, string? driver, int? status, int? problem)
        {
            InstanceId = instanceId;
            Description = description;
            FriendlyName = friendlyName;
            HardwareId = hardwareId;
            Service = service;
            Driver = driver;
            Status = status;
            Problem = problem;
        }

        public string InstanceId { get; }

        public string? Description { get; }

        public string? FriendlyName { get; }

        public string? HardwareId { get; }

        public string? Service { get; }

        public string? Driver { get; }

        /// <summary>
        /// The device node status flags (DN_*); null when unknown.
        /// </summary>
        public int? Status { get; }

        /// <summary>
        /// The device's problem code (CM_PROB_*); null when unknown.
        /// </summary>
        public int? Problem { get; }
    }
}
