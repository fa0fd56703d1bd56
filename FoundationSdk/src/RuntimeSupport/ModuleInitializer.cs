/*
 * Internal static initializer hook that the attribute constructors in this assembly call.
 */
namespace RuntimeSupport
{
    internal class ModuleInitializer
    {
        private static bool isInitialized;
        internal static void Initialize()
        {
        }
    }
}
