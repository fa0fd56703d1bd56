/*
 * Inheritance flag tokens for access rules, written in parenthesised text form ready to join into
 * a permission string.
 */
namespace Foundation.Installer.Common
{
    public static class InheritanceRights
    {
        public const string ObjectInherit = "(OI)";

        public const string ContainerInherit = "(CI)";

        public const string InheritOnly = "(IO)";

        public const string NoInherit = "(NP)";
    }
}
