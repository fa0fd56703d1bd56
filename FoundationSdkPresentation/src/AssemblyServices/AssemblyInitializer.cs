/*
 * Exposes a static Initialize hook, called from EmbeddedAttribute's constructor, whose body does
 * no work.
 */
namespace AssemblyServices
{
	internal class AssemblyInitializer
	{
		internal static void Initialize()
		{
		}
	}
}
