/*
 * Defines the lowercase string value used for the Windows device type.
 */
namespace Backend.UserApi.Constants
{
    internal static class DeviceType
    {
        public const string Windows = "windows";
    }
}
