/*
 * Exposes one process-wide flag, EnableSystemChanges, which is always true.
 */
namespace Suite.Installer.Cleanup
{
    public static class Globals
    {
        static Globals()
        {
            EnableSystemChanges = true;
        }
        public static bool EnableSystemChanges { get; }
    }
}
