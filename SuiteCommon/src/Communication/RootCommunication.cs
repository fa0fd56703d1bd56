/*
 * Exposes one shared, read-only component name: the string "root".
 */
namespace Suite.Common.Communication
{
    public static class RootCommunication
    {
        public static readonly string ComponentName = "root";
    }
}
