/*
 * Holds the device type text that the LoginParams SerializeRequest adds to every dictionary.
 */
using JetBrains.Annotations;

namespace Backend.UserApi.Constants
{
    [PublicAPI]
    internal static class DeviceType
    {
        public const string Windows = "windows";
    }
}
