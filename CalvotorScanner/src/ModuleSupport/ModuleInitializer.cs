/*
 * Provides the static Initialize entry point that this module's attribute constructors call.
 */
using System.Runtime;
using System.Runtime.Versioning;

namespace ModuleSupport
{
	internal class ModuleInitializer
	{
		private static bool initialized;

		internal static void Initialize()
		{
		}
	}
}
