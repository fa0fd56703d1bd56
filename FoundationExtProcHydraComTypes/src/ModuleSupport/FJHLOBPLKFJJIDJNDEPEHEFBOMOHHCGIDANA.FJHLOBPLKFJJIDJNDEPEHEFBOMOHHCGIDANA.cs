/*
 * Provides an internal Initialize hook with a static flag; none of its bodies contain statements.
 */
using System.Runtime.CompilerServices;

namespace ModuleSupport
{
	internal class ModuleInitializer
	{
		private static bool initialized;

		internal static void Initialize()
		{
		}

		public ModuleInitializer()
			: base()
		{
		}

		static ModuleInitializer()
		{
		}
	}
}
