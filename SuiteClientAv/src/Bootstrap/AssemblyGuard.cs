/*
 * Provides an empty static Initialize hook that attribute constructors call first.
 */
namespace Bootstrap {
    internal class AssemblyGuard
    {
        private static bool isInitialized;

        internal static void Initialize()
        {
        }
    }
}
