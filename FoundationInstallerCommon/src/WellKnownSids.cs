/*
 * Standard Windows SID strings for built-in groups and the local system account, for use in
 * permission grants.
 */
namespace Foundation.Installer.Common
{
    public static class WellKnownSids
    {
        public const string Administrators = "S-1-5-32-544";

        public const string Everyone = "S-1-1-0";

        public const string LocalSystem = "S-1-5-18";

        public const string Users = "S-1-5-32-545";
    }
}
