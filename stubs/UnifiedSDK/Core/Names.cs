// Stand-in for the VPN SDK's value names (UnifiedSDK.Core.Names).
namespace UnifiedSDK.Core
{
    public static class Names
    {
        /// <summary>Name of the value that holds the current profile (the virtual location).</summary>
        public const string ProfileValueProvider = "profile";
    }
}
