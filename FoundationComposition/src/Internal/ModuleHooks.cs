/*
 * Holds a static Initialize hook with an empty body, which the attribute constructors in this
 * assembly call.
 */
using System.Runtime.CompilerServices;

#pragma warning disable
namespace Foundation.Composition.Internal
{
    internal class ModuleHooks
    {
        internal static void Initialize()
        {
        }

        private static bool initialized;
    }
}
