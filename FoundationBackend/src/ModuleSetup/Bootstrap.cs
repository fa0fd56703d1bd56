/*
 * Initialize and the static constructor are both empty, so calling Initialize only forces type
 * initialization.
 */
namespace ModuleSetup
{
	internal class Bootstrap
	{
		static Bootstrap()
		{
		}

		internal static void Initialize()
		{
		}

		private static bool initialized;
	}
}
