/*
 * Single-letter codes for enabling, disabling or removing permission inheritance.
 */
namespace Foundation.Installer.Common
{
    public static class InheritanceLevel
    {
        public const string Enable = "e";

        public const string Disable = "d";

        public const string Remove = "r";
    }
}
